// Namespaces that files import but that hold nothing the game uses.

namespace GVR.Audio { }

namespace GVR.Entity.FSM { }

namespace GVR.Util { }

namespace LifelineGame { }
