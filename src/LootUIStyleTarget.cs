/*
 * Restyles this object's UI Graphic from a style looked up by key in the shared style manager. It
 * swaps the sprite or font where the graphic type allows, sets the main color, and rebuilds shadow
 * and outline effects from the style's addon list. Nothing happens until ApplyStyle is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class LootUIStyleTarget : MonoBehaviour {
	[HideInInspector]
	public string key;

	public void ApplyStyle() {
		Graphic graphic = GetComponent<Graphic>();
		if(null==graphic) {
			Debug.Log(transform.name + " has a LootUIStyleTarget, but no corresponding Graphic to act on");
			return;
		}

		LootUIStyleManager.LootUIStyle style = LootUIStyleManager.instance.GetStyleByKey(key);
		if(null == style) {
			Debug.Log(transform.name + " is using " + key + " but key is not associated with a style");
			return;
		}

		Image imageComponent = graphic as Image;
		Text textComponent = graphic as Text;

		// Images/Text
		if((null != imageComponent) && (null != style.spriteImage)) {
			imageComponent.sprite = style.spriteImage;
		}

		if((null != textComponent) && (null != style.textFont)) {
			textComponent.font = style.textFont;
		}

		// Primary color
		graphic.color = style.color;

		// Set up addons
		Shadow[] shadows = gameObject.GetComponents<Shadow>();
		// Outline derives from Shadow, so this removes both kinds before the addons are
		// re-created, which keeps repeated calls from stacking effects.
		for(int i=0;i<shadows.Length;++i) {
			DestroyImmediate(shadows[i]);
		}

		for(int i=0;i<style.addons.Length;++i) {
			Shadow newAddon = null;
			// Addon types other than these two leave newAddon null, and the check below skips
			// them.
			switch(style.addons[i].type) {
				case LootUIStyleManager.LootUIStyleAddonType.Outline:
					newAddon = gameObject.AddComponent<Outline>();
					break;

				case LootUIStyleManager.LootUIStyleAddonType.Shadow:
					newAddon = gameObject.AddComponent<Shadow>();
					break;
			}

			if(null == newAddon) {
				continue;
			}

			newAddon.effectDistance = style.addons[i].offset;

			// color
			LootUIStyleManager.LootUIStyle addonStyle = LootUIStyleManager.instance.GetStyleByKey(style.addons[i].lootUIStyleKey);
			// An addon key with no matching style leaves the effect at its default color.
			if(null != addonStyle) {
				newAddon.effectColor = addonStyle.color;
			}
		}

		// Toggle the graphic off and back to its previous state so it refreshes
		bool wasEnabled = graphic.enabled;
		graphic.enabled = false;
		graphic.enabled = wasEnabled;
	}
}
