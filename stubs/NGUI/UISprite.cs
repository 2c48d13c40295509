// Stand-in for NGUI's UISprite: a widget naming a sprite of an atlas; holds the name, draws nothing.
public class UISprite : UIWidget
{
	public string spriteName;
}
