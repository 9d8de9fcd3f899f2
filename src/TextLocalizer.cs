/*
 * For any system language other than Japanese, replaces the Text's content with englishText and,
 * when englishFontSize is nonzero, its font size.
 */
using UnityEngine;
using UnityEngine.UI;
//英語時にテキストの大きさやテキストを変更させるaddComponent用
public class TextLocalizer : MonoBehaviour
{
	//英語時のテキスト
	[Multiline]
	public string englishText;

	public int englishFontSize;

	void Start()
	{
		Text tx = GetComponent<Text>();
		if (Application.systemLanguage != SystemLanguage.Japanese)
		{
			tx.text = englishText;
			if (englishFontSize != 0)
			{
				tx.fontSize = englishFontSize;
			}
		}

	}
}
