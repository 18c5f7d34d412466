using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.Network.Http
{
    /// <summary>
    /// Контроллирует список кодировок, разрешенных при декомпрессии http-потоков
    /// </summary>
    public enum ContentEncoding
    {
        Identity = 0,
        Gzip     = 1,
    }
}
