// Lets the user pick the centre point of a picture (the point a zoom moves towards).
using System;
using System.Windows;

namespace PbControls
{
    public interface ICenterPointControl
    {
        /// <summary>The centre point relative to the picture, each coordinate from 0 to 1.</summary>
        Point CenterPoint { get; set; }

        event EventHandler CenterPointChanged;

        void Release();
    }
}
