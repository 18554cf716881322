/*
 * Shows a full-screen tap catcher: Show activates it, sends its button's tap to the given script
 * and method, sizes it 20 units past the magnified screen, and sets its sprite layer depth; Hide
 * clears that target and deactivates it.
 */
using UnityEngine;

public class Overlay : MonoBehaviour {
  public UIButton button;
  public FixedSpriteLayer fixedSpriteLayer;

  public void Show(MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke, SpriteLayer spriteLayer = SpriteLayer.GUI) {
    gameObject.SetActive(true);
    button.scriptWithMethodToInvoke = scriptWithMethodToInvoke;
    button.methodToInvoke = methodToInvoke;
    button.width = The.One.mainCamera.screenWidthMagnified + 20;
    button.height = The.One.mainCamera.screenHeightMagnified + 20;
    fixedSpriteLayer.layer = spriteLayer;
    fixedSpriteLayer.UpdateZ();
  }

  public void Hide()  {
    // The callback is cleared before deactivation, so a later Show must supply a new target.
    button.scriptWithMethodToInvoke = null;
    button.methodToInvoke = string.Empty;
    gameObject.SetActive(false);
  }
}
