// The start's part for the shop and the device's services: the gems shop with a button for each of the store's gem packs, and the Facebook screen.
using UnityEngine;

public static partial class GameHost
{
	static readonly string[] GEM_PACKS = { "gem_pack_1", "gem_pack_2", "gem_pack_3", "gem_pack_4", "gem_pack_5", "gem_pack_6" };

	// Each pack shows the store's title and price, and a sale badge whose children show while its sale runs (the badge's
	// script is internal).
	static void ShopScreens(GameObject root)
	{
		GameObject gems = BaseScreen(root, "ShopGems", typeof(ShopGemsScreen));
		foreach (string id in GEM_PACKS)
		{
			GameObject pack = At(gems, "Packs/" + id);
			Widgets(pack, "Title#", "Price#", "Sale/Badge");
			pack.AddComponent<GemsPackIAP>().m_productId = id;
			pack.transform.Find("Sale").gameObject.AddComponent(typeof(GemsPackIAP).Assembly.GetType("GemSaleWidget"));
		}
		BaseScreen(root, "FBMain", typeof(FBMainScreen));
	}
}
