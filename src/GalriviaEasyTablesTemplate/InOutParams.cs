namespace Galrivia.EasyTables.Template
{
    /// <summary>
    /// Keys of the parameter dictionary that a caller hands to a window (FormTemplate_0_1.InOutParam).
    /// </summary>
    public enum InOutParams
    {
        Id,
        Ids,
        readOnly,
        allowDrop
    }
}
