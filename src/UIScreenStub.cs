/*
 * Bare screen type that adds nothing to the base UIScreen behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreenStub : UIScreenManager.UIScreen {
}
