/*
 * Plugin module that registers no sub-modules and, in RegisterServices, passes three type pairs to
 * builder.x065Mp1dD55; it does not override RegisterRequestProcessors.
 */
using Gardalor;
using Gardalor.Plugin;

namespace ActiveDirectoryAuthentication
{
  public class ServiceModule : ModuleBase
  {
    public override void RegisterSubModules(SubModuleRegistrar manager, ModuleContext context)
    {
    }

    public override void RegisterServices(ServiceRegistrar builder, ModuleContext context)
    {
      builder.x065Mp1dD55<iKdT03LlwlZupJWu9ow, S8xYCmSzaXxCRltP7Lb>();
      builder.x065Mp1dD55<LQeKMdLdKqp4O6gBJtR, HjACeeSwyD7PUCiB61Z>();
      builder.x065Mp1dD55<N0bXXHLOZcOpJiiYHtk, XrtfOU63pnFGBptEi3m>();
    }
  }
}
