// Stand-in for the outside CommonTools library: the namespaces that src/ imports but takes nothing from
// (its using lines name them; no member of them is called).
namespace CommonTools.ConflictsResolution { }
namespace CommonTools.Extensions { }
namespace CommonTools.Validation { }
namespace CommonTools.Log { }
namespace CommonTools.Log4Net { }
namespace CommonTools.SocketsRW { }
