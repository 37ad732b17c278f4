namespace VALVAFEN.CAD
{
    /// <summary>
    /// AutoCAD releases the helper knows; the CurrentCAD app setting holds one of these names.
    /// </summary>
    public enum CADType
    {
        CAD2014
    }
}
