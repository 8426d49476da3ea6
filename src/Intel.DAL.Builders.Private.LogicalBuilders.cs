namespace Intel.DAL.Builders.Private.LogicalBuilders
{
    #region SchemaGenerationFlagsAttribute

    /// <summary>
    /// Marks a builder method with two schema generation flags; nothing in this library reads them.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class SchemaGenerationFlagsAttribute : System.Attribute
    {
        public SchemaGenerationFlagsAttribute(bool bFirstFlag, bool bSecondFlag)
        {
            FirstFlag = bFirstFlag;
            SecondFlag = bSecondFlag;
        }

        public bool FirstFlag { get; }

        public bool SecondFlag { get; }
    }

    #endregion
}
