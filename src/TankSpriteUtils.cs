// Picks the atlas sprite for units, buildings and powerups: the sprite is named after the definition's ID
// ("Unit_" + tank ID, "Building_" + building ID) or the powerup type ("Powerup_" + type).
public static class TankSpriteUtils
{
	public static void SetSpriteForTank(UISprite sprite, TankDefinition tank)
	{
		SetSpriteForSpriteName(sprite, "Unit_" + tank.ID);
	}

	public static void SetSpriteForBuilding(UISprite sprite, BuildingDefinition building)
	{
		SetSpriteForSpriteName(sprite, "Building_" + building.ID);
	}

	public static void SetSpriteForPowerup(UISprite sprite, ePowerupType powerup)
	{
		SetSpriteForSpriteName(sprite, "Powerup_" + powerup);
	}

	public static void SetSpriteForSpriteName(UISprite sprite, string spriteName)
	{
		if (sprite != null)
		{
			sprite.spriteName = spriteName;
		}
	}
}
