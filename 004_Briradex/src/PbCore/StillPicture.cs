namespace PbCore
{
    /// <summary>
    /// A still picture; it can be turned in steps of 90 degrees.
    /// </summary>
    public class StillPicture : MaterialAdvanceBase, IStillPicture
    {
        private StillOrientationEnum m_Orientation = StillOrientationEnum.Landscape;

        public StillPicture(string filename, bool isOriginal3D)
            : base(filename, isOriginal3D)
        {
        }

        public override MaterialType Type
        {
            get { return MaterialType.StillPicture; }
        }

        public override ulong Timelength
        {
            get { return 0; }
        }

        public override StillOrientationEnum Orientation
        {
            get { return m_Orientation; }
        }

        /// <summary>
        /// Turns the picture a quarter clockwise (right) or anticlockwise.
        /// </summary>
        internal void Turn(bool clockwise)
        {
            int steps = (int)m_Orientation + (clockwise ? 1 : 3);
            SetOrientation((StillOrientationEnum)(steps % 4));
        }

        internal void SetOrientation(StillOrientationEnum orientation)
        {
            m_Orientation = orientation;
            OnPropertyChanged("Orientation");
        }
    }
}
