/*
 * One result card in the game-over grid. Setup sets the word and picks green or red from the
 * scored flag. UseGray then overrides both for the bonus card, so it must be called after Setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreLayoutCard : MonoBehaviour {

    public Image image;
    public Text text;
    public Sprite greenSprite;
    public Sprite redsprite;
    public Sprite graySprite;
    public Color greenColor;
    public Color redColor;
    public Color grayColor;

    public void Setup(string card, bool scored)
    {
        text.text = card;

        image.sprite = scored ? greenSprite : redsprite;
        text.color = scored ? greenColor : redColor;
    }

    public void UseGray()
    {
        image.sprite = graySprite;
        text.color = grayColor;
    }
}
