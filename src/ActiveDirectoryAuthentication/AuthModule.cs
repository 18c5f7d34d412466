/*
 * Plugin module that builds one v6adu8VrF78VlDBmfi2 instance in its constructor and forwards each
 * registration callback (sub-modules, services, request processors) to it; the context argument is
 * not passed on.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.Plugin;
using Gardalor.Util;

namespace ActiveDirectoryAuthentication
{
  public sealed class AuthModule : ModuleBase
  {
    private readonly v6adu8VrF78VlDBmfi2 impl;

    public AuthModule()
    {
      // The two option flags are fixed here and handed to the instance with the other two
      // constructor arguments.
      var settings = new ExternalPluginOptions
      {
        k7R3qYnXeMW = false,
        nV43q3VxhXu = true
      };
      impl = new v6adu8VrF78VlDBmfi2(s0uBWas6v1(), W4CGpO5ecVVUL4KJ2go.QXYdQ9JJ98lL3uQdYO5S.bQWJJfn5ild(), settings);
    }

    public override void RegisterSubModules(SubModuleRegistrar manager, ModuleContext context)
    {
      impl.AGVVbHc9vN(manager);
    }

    public override void RegisterServices(ServiceRegistrar builder, ModuleContext context)
    {
      impl.afwVyeZhSc(builder);
    }

    public override void RegisterRequestProcessors(IRequestProcessorRegistrator registrator, ModuleContext context)
    {
      impl.nbXV1AdfvE(registrator);
    }
  }
}
