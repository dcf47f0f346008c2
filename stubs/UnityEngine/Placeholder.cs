// The engine stand-in (UnityEngine.dll).
namespace UnityEngine { }
