// Stand-in for Unity namespaces the scripts only import (Playables, PlayerLoop, Serialization, Assertions, UI.Extensions); a namespace exists for the importers once it holds a type.
namespace UnityEngine.Playables { static class NamespaceMarker { } }
namespace UnityEngine.PlayerLoop { static class NamespaceMarker { } }
namespace UnityEngine.Serialization { static class NamespaceMarker { } }
namespace UnityEngine.Assertions { static class NamespaceMarker { } }
namespace UnityEngine.UI.Extensions { static class NamespaceMarker { } }
