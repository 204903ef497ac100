/// <summary>
/// Shared popup titles and messages.
/// </summary>
public static class extvar
{
    public const string REALLYRENOVATE = "Missing information";
    public const string YOU_NEED_TO_ENTER_A_SUBURB_POSTCODE = "You need to enter a suburb or postcode.";
    public const string SEARCH = "Search";
    public const string NO_RESULTS = "No results found.";
}
