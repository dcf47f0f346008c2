// Empty namespaces that src/ names in using directives and never uses (Photon is declared in stubs/Photon, Network by src/Network.API.cs).
namespace XeSys
{
}

namespace JsonUtil
{
}

namespace Valsano.Encript
{
}

namespace Template.Customize
{
}

namespace Network.Internal
{
}

namespace FullInspector
{
}

namespace SimpleJSON
{
}
