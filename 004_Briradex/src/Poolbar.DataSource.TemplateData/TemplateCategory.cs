namespace Poolbar.DataSource.TemplateData
{
    /// <summary>
    /// A category of the template library; a 3D category holds stereoscopic templates.
    /// </summary>
    public class TemplateCategory
    {
        internal TemplateCategory(int index, string name, bool is3D)
        {
            Index = index;
            Name = name;
            Is3D = is3D;
        }

        public int Index { get; private set; }
        public string Name { get; private set; }
        public bool Is3D { get; private set; }
    }
}
