// Stand-in for NGUI's UISlicedSprite: a nine-sliced UISprite; same state, nothing drawn.
public class UISlicedSprite : UISprite
{
}
