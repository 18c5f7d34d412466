/*
 * Disposable contract that reports whether config is loaded, resolves paths, and receives notice
 * of a changed common config.
 */
using System;

using Gardalor.Config;

namespace Gardalor
{
    public interface IConfigProvider : IDisposable
    {
        bool IsConfigLoaded();
        string ResolvePath(string path);
        void NotifyConfigChanged(CommonConfig commonConfig);
    }
}
