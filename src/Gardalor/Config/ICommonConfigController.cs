/*
 * Writable side of the common config. It inherits ICommonConfigReader's events and
 * GetCommonConfig, and adds SetCommonConfig, two change notifications, a state reset, and
 * SynchronizedBlock, which takes its work as an Action.
 */
using System;

namespace Gardalor.Config
{
    public interface ICommonConfigController : IService, ICommonConfigReader
    {
        // событие возникает перед изменением, можно остановить заранее
        event Action<CommonConfigChangingEventArgs> CommonConfigChanging;

        void SetCommonConfig(CommonConfig commonConfig);

        void OnConfigChangedCritical();

        void OnConfigChanged();

        void ResetChangedConfigState();
        void SynchronizedBlock(Action action);
    }
}
