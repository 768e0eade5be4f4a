/*
 * A single drop point in the docking guide, carrying the side it docks to and the IDropSurface it
 * targets. Setting DropPointType swaps the icon to the matching 32-pixel resource image.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Fit.Windows.Markup;

namespace Fit.Windows.Presentation.Controls.Docking
{
    public partial class DropPoint : UserControl
    {
        private DropPointType dropPointType;
        /// <summary>
        /// The guide window rebinds this on each Show call and sets it to null when collapsing the
        /// cross.
        /// </summary>
        private IDropSurface dropSurface;

        public DropPointType DropPointType
        {
            get
            {
                return this.dropPointType;
            }
            set
            {
                this.dropPointType = value;
                // The icon is rebuilt on every assignment, even when the value is unchanged.
                this.SetPointImage();
            }
        }

        public IDropSurface DropSurface
        {
            get
            {
                return this.dropSurface;
            }
            set
            {
                this.dropSurface = value;
            }
        }

        public DropPoint()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A type value other than the five listed leaves the current image as it is.
        /// </summary>
        private void SetPointImage()
        {
            if (this.dropPointType.Equals(DropPointType.Left))
            {
                image.Source = IconConverter.GetImageFromIcon(Properties.Resources.LeftDock, 32);
            }
            else if (this.dropPointType.Equals(DropPointType.Right))
            {
                image.Source = IconConverter.GetImageFromIcon(Properties.Resources.RightDock, 32);
            }
            else if (this.dropPointType.Equals(DropPointType.Top))
            {
                image.Source = IconConverter.GetImageFromIcon(Properties.Resources.TopDock, 32);
            }
            else if (this.dropPointType.Equals(DropPointType.Bottom))
            {
                image.Source = IconConverter.GetImageFromIcon(Properties.Resources.BottomDock, 32);
            }
            else if (this.dropPointType.Equals(DropPointType.Tab))
            {
                image.Source = IconConverter.GetImageFromIcon(Properties.Resources.TabDock, 32);
            }
        }
    }
}
