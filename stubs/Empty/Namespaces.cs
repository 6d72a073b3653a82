// Stand-in for outside namespaces the scripts import but use nothing from; each holds one internal type, because a namespace with no type does not reach another assembly.
namespace DG.Tweening { internal static class ImportedOnly { } }
namespace Rewired { internal static class ImportedOnly { } }
namespace BayatGames.SaveGameFree { internal static class ImportedOnly { } }
namespace DarkTonic.MasterAudio { internal static class ImportedOnly { } }
namespace Pathfinding { internal static class ImportedOnly { } }
namespace AWSCore.Account { internal static class ImportedOnly { } }
namespace AWS.CognitoIdentity { internal static class ImportedOnly { } }
namespace SA.Common.Pattern { internal static class ImportedOnly { } }
namespace BestHTTP.Examples { internal static class ImportedOnly { } }
namespace Steamworks { internal static class ImportedOnly { } }
namespace Ferr { internal static class ImportedOnly { } }
