/// <summary>
/// A title, a text and an OK button that closes it.
/// </summary>
public class GenericPopup : Dialog
{
	public void Show(string title, string text)
	{
		SetText("Title", title);
		SetText("Text", text);
		ui.enabled = true;
	}

	void OK_Clicked()
	{
		ui.enabled = false;
	}
}
