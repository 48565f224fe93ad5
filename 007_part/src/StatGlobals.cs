/*
 * Keeps one shared static IStat reference, which stays null until other code assigns it.
 */
using WelleTec.Api.Client;

public class StatGlobals
{
    public static IStat stat = null;
}
