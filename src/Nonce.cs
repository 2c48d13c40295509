using UnityEngine;

public class Nonce
{
    private static int g_currentNonce = 1;      // this gets compared against server's current highest nonce for our uid

    public static int GetNonce()
    {
        // Returns 1, 2, 3 and so on per launch; the counter is not saved between runs.
        return g_currentNonce++;
    }
}
