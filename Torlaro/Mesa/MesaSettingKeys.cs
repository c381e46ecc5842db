namespace Mesa
{
    /// <summary>
    /// Server registry keys, settings and subkeys named by enum value; the request manager sends each value's name.
    /// </summary>
    public enum RegistryKeys
    {
        UserSettings
    }

    public enum RegistrySubkeys
    {
        DisplayName,
        BillingRate
    }

    public enum MesaSysSettingsKeys
    {
        UsePrebills
    }
}
