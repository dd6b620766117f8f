namespace IfxEdit.Ifx
{
    /// <summary>
    /// One group of a catalog file: the "#..." line as written in the file and the model type
    /// that line names.
    /// </summary>
    public class IfxDatFileGroup
    {
        private string modelgroupline = "";
        public string ModelGroupLine { get => modelgroupline; set => modelgroupline = value; }

        private IfxModelType modeltype = IfxModelType.UNKNOWN;
        public IfxModelType ModelType { get => modeltype; set => modeltype = value; }

        public IfxDatFileGroup(string imodelgroupline, IfxModelType imodeltype)
        {
            ModelGroupLine = imodelgroupline;
            ModelType = imodeltype;
        }
    }
}
