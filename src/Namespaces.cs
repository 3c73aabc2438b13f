// The game's namespaces that only `using` lines name: declared empty so those lines compile.
namespace Assets.Scripts.Audio { }
namespace Assets.Scripts.Balls { }
namespace Assets.Scripts.Characters { }
namespace Assets.Scripts.FreeChest { }
namespace Assets.Scripts.GameLogicUI.Models { }
namespace Assets.Scripts.Level { }
namespace Assets.Scripts.RoutineRunner.Task { }
namespace Assets.Scripts.Settings { }
namespace Assets.Scripts.UI.Windows.ArenaChallenge { }
namespace Assets.Scripts.Users { }
namespace Core.User { }
namespace Galmetec.CoreSystems.Foundation { }
namespace Multiplayer.ModelingLib.Models { }
namespace System.Ext.Utilities { }
namespace ZenleRix.DefinitionsProviders { }
namespace ZenleRix.Sounds { }
