/// <summary>
/// A plain holder for one word, and nothing checks or trims it.
/// </summary>
public class CharadesWord
{
	//for the purposes of preserving the setup
	//all words are lumped into this, even non-custom ones
	public string word;
}
