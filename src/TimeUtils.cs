/*
 * Holds the Unix epoch as a DateTime with unspecified Kind, for time conversions.
 */
using UnityEngine;
using System;

public class TimeUtils
{
    public static DateTime START_OF_UNIX_TIME = new DateTime( 1970, 1, 1, 0, 0, 0 );
}
