namespace evdelix
{
    /// <summary>
    /// Names for indices of Program.settings.
    /// </summary>
    enum DictKeys { WinShown = 6 }
}
