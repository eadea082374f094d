// SlotMachineBehaviour and SlotUnlockPopup name this namespace and use nothing from it.
namespace MelveRiaMobile.Framework
{
}
