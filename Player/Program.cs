// The start: does the host engine's part for the built game and runs its frames in real time.
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		PlayerLoop.Run(1f / 30f);
	}
}
