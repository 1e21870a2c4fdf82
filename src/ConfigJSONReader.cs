/// <summary>
/// Reads the remote config: features by name, ad groups, payment defaults and experiments.
/// </summary>
public static class ConfigJSONReader
{
    static JSON m_config = new JSON();

    public static void Load(string serialized)
    {
        m_config = new JSON();
        m_config.serialized = serialized;
    }

    /// <summary>The feature's JSON; an empty JSON, never null, for a missing one.</summary>
    public static JSON getFeature(string name)
    {
        return m_config.ToJSON("features").ToJSON(name);
    }

    public static JSON Adgroup
    {
        get { return m_config.ToJSON("adgroups"); }
    }

    public static string PaymentDefaultProduct
    {
        get { return m_config.ToJSON("payment").ToString("defaultProduct"); }
    }

    public static string PaymentDefaultProductFromInvitation
    {
        get { return m_config.ToJSON("payment").ToString("defaultProductFromInvitation"); }
    }

    public static string[] Experiments
    {
        get { return m_config.ToArray<string>("experiments"); }
    }
}
