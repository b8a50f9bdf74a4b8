namespace EvteTo.Horizon.Client.Parametric;

/// <summary>
/// Marks an option that may also come in a URI that starts the client.
/// </summary>
internal class UriOptionAttribute : OptionAttribute
{
    public UriOptionAttribute(string name) : base(name)
    {
    }
}
