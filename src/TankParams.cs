using System;

// The "tanks" section of the game params; no game code reads a value from it, so it is accepted as sent.
[Serializable]
public class TankParams
{
	public void Serialise(HashTableSerialiser serialiser)
	{
	}
}
