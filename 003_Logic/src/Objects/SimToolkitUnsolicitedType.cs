namespace Logic.Objects
{
    /// <summary>
    /// Kind of unsolicited SIM toolkit line (*ESTKSMENU/*ESTKMENU, *ESTKITEM, *ESTKDISP) that
    /// SimToolkitAtHandler is collecting.
    /// </summary>
    internal enum SimToolkitUnsolicitedType
    {
        Unknown,
        Menu,
        Item,
        Display
    }
}
