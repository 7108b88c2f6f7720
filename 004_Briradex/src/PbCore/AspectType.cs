namespace PbCore
{
    /// <summary>
    /// Movie aspect of a project. The old template view, the stage pages and the export code use
    /// different names for the same aspects.
    /// </summary>
    public enum AspectType
    {
        Aspect16X9,
        Aspect16X10,
        Aspect4X3,
        Movie3D,
        SixteenByNineRatio = Aspect16X9,
        Movie16R9 = Aspect16X9,
        FourByThreeRatio = Aspect4X3,
        ThreeBySixRatio = Movie3D,
    }
}
