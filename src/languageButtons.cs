/*
 * On Start, replaces button, slider and label texts with Spanish or German strings. For any other
 * language nothing changes and the scene's texts stay.
 */
using UnityEngine;

public class languageButtons : MonoBehaviour {
	public	UIButton[]	buttons;
	public	string[]	buttonsTranslation;
	public	string[]	buttonsTranslationGer;
	public	SpriteText[]	englishLiteralText;
	public	string[]	spanishLiteralText;
	public	string[]	germanLiteralText;
	public	UISlider[]		sliders;
	public	string[]	slidersTranslation;
	public	string[]	slidersTranslationGer;

	/// <summary>
	/// Each string array is read by the same index as its component array, so it must be at least
	/// as long as that array.
	/// </summary>
	public void doTranslations(){
		int buttonsNumber = buttons.Length;
		int slidersNumber = sliders.Length;

		if( GameManager.Lang == GameManager.Languages.spanish){
			for(int i = 0; i < buttonsNumber; i++){
				// A null entry is skipped but still uses up its index, keeping the pairs aligned.
				if(buttons[i] != null)
					buttons[i].Text = buttonsTranslation[i];
			}
			for(int i = 0; i < slidersNumber; i++){
				if(sliders[i] != null)
					sliders[i].Text = slidersTranslation[i];
			}
			int maxsize = englishLiteralText.Length;
			for(int i = 0; i < maxsize; i++){
				// englishLiteralText holds the label objects; the Spanish strings are matched to
				// them by position.
				if(englishLiteralText[i] != null)
					englishLiteralText[i].Text = spanishLiteralText[i];
			}
			
		}else if(GameManager.Lang == GameManager.Languages.german){
			for(int i = 0; i < buttonsNumber; i++){
				if(buttons[i] != null)
					buttons[i].Text = buttonsTranslationGer[i];
			}
			for(int i = 0; i < slidersNumber; i++){
				if(sliders[i] != null)
					sliders[i].Text = slidersTranslationGer[i];
			}
			int maxsize = englishLiteralText.Length;
			for(int i = 0; i < maxsize; i++){
				// Same pairing as the Spanish branch, with germanLiteralText as the source.
				if(englishLiteralText[i] != null)
					englishLiteralText[i].Text = germanLiteralText[i];
			}
		}

	}

	// Use this for initialization
	void Start () {
		doTranslations();
	}

}
