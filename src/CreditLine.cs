/*
 * Exposes the Text that CreditScreen fills with one credit entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditLine : MonoBehaviour {
    public Text text;
}
