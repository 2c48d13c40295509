/*
 * Keeps an in-memory list of purchasable products keyed by id, each with a display price, a title
 * and an availability flag. AddProduct inserts a product or updates an existing one, and every
 * lookup goes through FindProduct. FindProduct strips any dotted prefix and matches ids while
 * ignoring case. Unknown ids read as unavailable, with an empty price and title.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProductCatalogue
{
	/// <summary>
	/// The initial capacity of six matches the six packs that AddTestProducts adds; the list grows
	/// past it as needed.
	/// </summary>
	private List<Product>	m_products	= new List<Product>(6);

	//-----------------------------------------------------------------------------
	public				ProductCatalogue()
	//-----------------------------------------------------------------------------
	{
	}
	
	//-----------------------------------------------------------------------------
	public void	Clear()
	//-----------------------------------------------------------------------------
	{
		m_products.Clear();
	}
	
	//-----------------------------------------------------------------------------
	public void	AddProduct(	string	id,
							string	price,
							string	title)
	//-----------------------------------------------------------------------------
	{
		// An existing id keeps its availability and only has its price and title replaced, so
		// adding the same id again never creates a duplicate.
		Product	product	= FindProduct(id);
		if (product != null)
		{
			product.m_price		= price;
			product.m_title		= title;
		}
		else
		{
			m_products.Add(new Product(id, price, title));
		}
	}
	
	//-----------------------------------------------------------------------------
	public bool	IsAvailableForPurchase(	string	id)
	//-----------------------------------------------------------------------------
	{
		Product	product	= FindProduct(id);
		return product == null ? false : product.m_available;
	}
	
	//-----------------------------------------------------------------------------
	public string	GetPrice(	string id)
	//-----------------------------------------------------------------------------
	{
		Product	product	= FindProduct(id);
		return product == null ? string.Empty : product.m_price;
	}

	//-----------------------------------------------------------------------------
	public string	GetTitle(	string id)
	//-----------------------------------------------------------------------------
	{
		Product	product	= FindProduct(id);
		return product == null ? string.Empty : product.m_title;
	}

	//-----------------------------------------------------------------------------
	public List<string>	GetProductList()
	//-----------------------------------------------------------------------------
	{
		// Returns a new list of the stored ids in insertion order, so changing that list does not
		// affect the catalogue.
		List<string>	list	= new List<string>();
		foreach (Product product in m_products)
		{
			list.Add(product.m_id);
		}
		return list;
	}
	
	//-----------------------------------------------------------------------------
	public void	SetProductAvailable(	string	id,
										bool	state)
	//-----------------------------------------------------------------------------
	{
		// Unknown ids are ignored rather than added.
		Product	product	= FindProduct(id);
		if (product != null)
		{
			product.m_available	= state;
		}
	}
	
	//-----------------------------------------------------------------------------
	public void	AddTestProducts()
	//-----------------------------------------------------------------------------
	{
		// Prices are preformatted display strings, not numbers.
		AddProduct("gem_pack_1", "$4.99",  "A Few Gems");
		AddProduct("gem_pack_2", "$9.99",  "Fill Yer Boots");
		AddProduct("gem_pack_3", "$19.99", "A Nice Pile");
		AddProduct("gem_pack_4", "$34.99", "Large Stash");
		AddProduct("gem_pack_5", "$49.99", "A Tank Full");
		AddProduct("gem_pack_6", "$99.99", "A Vault Full");
	}

	//-----------------------------------------------------------------------------
	private class	Product
	//-----------------------------------------------------------------------------
	{
		public string	m_id;
		public string	m_price;
		public string	m_title;
		/// <summary>
		/// New products start available until SetProductAvailable clears the flag.
		/// </summary>
		public bool		m_available	= true;
		
		//-----------------------------------------------------------------------------
		public Product(	string	id,
						string	price,
						string	title)
		//-----------------------------------------------------------------------------
		{
			m_id		= id;
			m_price		= price;
			m_title		= title;
		}
	};

	//-----------------------------------------------------------------------------
	private Product	FindProduct(	string	id)
	//-----------------------------------------------------------------------------
	{
		// id must not be null. Everything up to the last dot is dropped, so "store.gem_pack_1"
		// looks up "gem_pack_1". The true argument makes the comparison ignore case, so
		// "GEM_PACK_1" also matches.
		if (id.Contains(".") == true)
		{
			id	= id.Substring(id.LastIndexOf('.')+1);
		}
		// A linear scan that returns the first match.
		foreach (Product product in m_products)
		{
			if (string.Compare(id, product.m_id, true) == 0)
			{
				return product;
			}
		}
		
		return null;
	}
};
