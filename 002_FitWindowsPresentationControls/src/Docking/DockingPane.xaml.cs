/*
 * Manages one docked side of a layout: the pane sets itself as DockPanel.Dock on its side and
 * holds a root DockingPanel plus a separator strip on the edge opposite that side. Content groups
 * (DockingContents) carry a dock path. Its first element is the pane's side, and each later
 * element names the child panel to enter next. The add methods walk this path and create any
 * missing panels, while the find method only walks it. The pane re-raises its root panel's events
 * as its own. Its mouse handlers let the user resize it by dragging the strip: hovering sets the
 * cursor, pressing starts a captured drag, moving resizes and releasing ends the drag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;

namespace Fit.Windows.Presentation.Controls.Docking
{
    /// <summary>
    /// Holds a group of contents that share one layout: size, dock path, sequence, index and
    /// docking type. SetContentLayout copies that layout into each content.
    /// </summary>
    public class DockingContents : DependencyObject
    {
        /// <summary>
        /// Width and Height default to Constants.DefaultSize, and SetContentLayout writes them into
        /// every content as its size.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), typeof(DockingContents), new PropertyMetadata(Constants.DefaultSize.Width));

        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(DockingContents), new PropertyMetadata(Constants.DefaultSize.Height));

        public ObservableCollection<DockingContent> Contents { get { return contents; } }

        public int Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }

        public int PainIndex
        {
            get { return painIndex; }
            set { painIndex = value; }
        }

        public List<Dock> DockPath { get { return dockPath; } }

        /// <summary>
        /// The group's side is the first path element; an empty path reports Left.
        /// </summary>
        public Dock Dock { get { return DockPath.Count.Equals(0) ? Dock.Left : DockPath[0]; } }

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public DockingType DockingType
        {
            get { return dockingType; }
            set { dockingType = value; }
        }

        /// <summary>
        /// Sequence starts at -1 and the docking type at Visible, unless a constructor or setter
        /// changes them.
        /// </summary>
        private int sequence = -1;
        private int painIndex = 0;
        private DockingType dockingType = DockingType.Visible;
        private readonly List<Dock> dockPath = new List<Dock>();
        private readonly ObservableCollection<DockingContent> contents = new ObservableCollection<DockingContent>();
        public DockingContents() { }
        public DockingContents(DockingType dockingType) { DockingType = dockingType; }
        /// <summary>
        /// Copies the values and fills fresh path and content lists with the same entries. Either
        /// list can then change without affecting the source, but both groups refer to the same
        /// DockingContent objects.
        /// </summary>
        public DockingContents(DockingContents dockingContents)
        {
            Height = dockingContents.Height;
            Width = dockingContents.Width;
            painIndex = dockingContents.painIndex;
            sequence = dockingContents.sequence;

            dockingType = dockingContents.dockingType;

            foreach (Dock dock in dockingContents.dockPath)
            {
                dockPath.Add(dock);
            }

            foreach (DockingContent content in dockingContents.contents)
            {
                contents.Add(content);
            }
        }

        /// <summary>
        /// Pushes the group's layout into each content's DockingLayout. Each content's path is
        /// cleared and refilled, so it ends as an exact copy of DockPath.
        /// </summary>
        public void SetContentLayout(Point location)
        {
            foreach (DockingContent content in Contents)
            {
                content.DockingLayout.DockingType = DockingType;
                content.DockingLayout.Sequence = Sequence;
                // Double.Equals, unlike ==, treats NaN as equal to NaN. A location with a NaN
                // coordinate therefore keeps each content's existing Location, while the other
                // values are still written.
                if (!location.X.Equals(Double.NaN) && !location.Y.Equals(Double.NaN))
                {
                    content.DockingLayout.Location = new Point(location.X, location.Y);
                }

                content.DockingLayout.Size = new Size(Width, Height);

                content.DockingLayout.Dock = Dock;
                content.DockingLayout.DockPath.Clear();
                foreach (Dock dock in DockPath)
                {
                    content.DockingLayout.DockPath.Add(dock);
                }
            }
        }
    }

    public partial class DockingPane : UserControl
    {
        #region Properties
        public int PaneSequence { get { return paneSequence; } }
        #endregion

        #region Members
        private readonly Dock dock;

        /// <summary>
        /// The drag state is set by a mouse-down on the strip, read by mouse-move and reset by
        /// mouse-up. The start point is used only for Right and Bottom panes.
        /// </summary>
        private Point dragStartPos = new Point(0, 0);
        private bool dragStart = false;

        private readonly DockingPanel dockingPanel;
        readonly ContentControl separator = new ContentControl();

        /// <summary>
        /// Given at construction; placeholder groups created by the add methods take this value.
        /// </summary>
        private readonly int paneSequence;
        #endregion

        public Dock Dock { get { return dock; } }

        public DockingPanel DockingPanel { get { return dockingPanel; } }
        #region Events

        public event EventHandler ClearDockingPane;
        public event EventHandler<DockingDragFloatingEventArgs> DockingTypeToVisibleToFloating;
        public event EventHandler<DockingTypeChangedEventArgs> DockingTypeVisibleToAutoHidden;
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the root DockingPanel for this side as Visible with the same sequence and
        /// forwards its three events.
        /// </summary>
        public DockingPane(Dock dock, int sequence)
        {
            InitializeComponent();

            paneSequence = sequence;
            this.dock = dock;

            SetValue(DockPanel.DockProperty, dock);

            dockingPanel = new DockingPanel(dock, sequence, DockingType.Visible);
            dockingPanel.ClearDockGridPanel += new EventHandler(dockingPanel_ClearDockGridPanel);
            dockingPanel.DockingTypeToVisibleToFloating += new EventHandler<DockingDragFloatingEventArgs>(dockingPanel_DockingTypeToVisibleToFloating);
            dockingPanel.DockingTypeVisibleToAutoHidden += new EventHandler<DockingTypeChangedEventArgs>(dockingPanel_DockingTypeVisibleToAutoHidden);


            // Each side reserves SpliterLength on the edge opposite the docked side and puts the
            // separator there: a Left pane uses its right edge, Right its left, Top its bottom and
            // Bottom its top. The separator uses the matching vertical or horizontal template.
            if (Dock.Equals(Dock.Left))
            {
                dockingPanel.Margin = new Thickness(0, 0, Constants.SpliterLength, 0);
                separator.HorizontalAlignment = HorizontalAlignment.Right;
                separator.VerticalAlignment = VerticalAlignment.Stretch;
                separator.ContentTemplate = Resources["DockingSeparatorVertical"] as DataTemplate;
            }
            else if (Dock.Equals(Dock.Right))
            {
                dockingPanel.Margin = new Thickness(Constants.SpliterLength, 0, 0, 0);
                separator.HorizontalAlignment = HorizontalAlignment.Left;
                separator.VerticalAlignment = VerticalAlignment.Stretch;
                separator.ContentTemplate = Resources["DockingSeparatorVertical"] as DataTemplate;
            }
            else if (Dock.Equals(Dock.Top))
            {
                dockingPanel.Margin = new Thickness(0, 0, 0, Constants.SpliterLength);
                separator.HorizontalAlignment = HorizontalAlignment.Stretch;
                separator.VerticalAlignment = VerticalAlignment.Bottom;
                separator.ContentTemplate = Resources["DockingSeparatorHorizontal"] as DataTemplate;

            }
            else if (Dock.Equals(Dock.Bottom))
            {
                dockingPanel.Margin = new Thickness(0, Constants.SpliterLength, 0, 0);
                separator.HorizontalAlignment = HorizontalAlignment.Stretch;
                separator.VerticalAlignment = VerticalAlignment.Top;
                separator.ContentTemplate = Resources["DockingSeparatorHorizontal"] as DataTemplate;
            }
            mainPanel.Children.Add(dockingPanel);
            mainPanel.Children.Add(separator);

            dockingPanel.SetDockPath();
        }

        public DockingPane(Dock dock, DockingContents dockingContents, int sequence)
            : this(dock, sequence)
        {
            // After the plain construction, the supplied group goes straight into the root panel.
            dockingPanel.AddContentList(dockingContents);
        }
        #endregion

        #region Method Add autoHidden
        /// <summary>
        /// Walks or builds the panel tree along the group's DockPath and returns the panel that
        /// ends up holding the group.
        /// </summary>
        public DockingPanel AddDockContentList(DockingContents dockingContents)
        {
            DockingPanel panel = dockingPanel;

            // A one-element path puts the group directly into the root panel.
            if (dockingContents.DockPath.Count.Equals(1))
            {
                panel.AddContentList(dockingContents);
            }
            else
            {
                // Index 0 is the pane's own side, so the walk starts at 1. For example, with the
                // path [Left, Bottom, Right], the method finds a Bottom child of the root, or
                // creates an empty one. Under that, it adds the group to a Right child, or creates
                // the Right child with the group. With an empty path the loop never runs, and the
                // root is returned with nothing added.
                for (int index = 1; index < dockingContents.DockPath.Count; index++)
                {
                    bool exist = false;
                    foreach (DockingPanel childPanel in panel.ChildPanels)
                    {
                        if (childPanel.Dock.Equals(dockingContents.DockPath[index]))
                        {
                            panel = childPanel;
                            exist = true;
                            break;
                        }
                    }

                    // Only the last step receives the group itself: an existing panel has it
                    // added, and a missing panel is created with it.
                    if (index == dockingContents.DockPath.Count - 1)
                    {
                        if (!exist)
                        {
                            panel = panel.AddDockingPanel(dockingContents.DockPath[index], dockingContents);
                        }
                        else
                        {
                            panel.AddContentList(dockingContents);
                        }
                    }
                    else
                    {
                        if (!exist)
                        {
                            // Missing intermediate levels get an empty group that carries this
                            // pane's sequence and the group's size.
                            DockingContents contents = new DockingContents()
                            {
                                Sequence = PaneSequence,
                                Width = dockingContents.Width,
                                Height = dockingContents.Height
                            };

                            panel = panel.AddDockingPanel(dockingContents.DockPath[index], contents);
                        }
                    }
                }
            }

            return panel;
        }

        /// <summary>
        /// Places one content along its DockingLayout.DockPath. Every missing level is created with
        /// an empty group sized from the content's layout, and the content is inserted into the
        /// deepest panel. A path of one element or none goes to the root.
        /// </summary>
        public DockingPanel AddDockContent(DockingContent dockingContent)
        {
            DockingPanel panel = dockingPanel;
            if (dockingContent.DockingLayout.DockPath.Count > 1)
            {
                for (int index = 1; index < dockingContent.DockingLayout.DockPath.Count; index++)
                {
                    bool exist = false;
                    foreach (DockingPanel childPanel in panel.ChildPanels)
                    {
                        if (childPanel.Dock.Equals(dockingContent.DockingLayout.DockPath[index]))
                        {
                            panel = childPanel;
                            exist = true;
                            break;
                        }
                    }

                    if (!exist)
                    {
                        DockingContents contents = new DockingContents()
                        {
                            Sequence = PaneSequence,
                            Width = dockingContent.DockingLayout.Size.Width,
                            Height = dockingContent.DockingLayout.Size.Height
                        };
                        panel = panel.AddDockingPanel(dockingContent.DockingLayout.DockPath[index], contents);
                    }
                }
            }

            panel.InsertContent(dockingContent);

            return panel;
        }
        #endregion

        #region Method Find
        /// <summary>
        /// Follows the content's path without creating anything and returns null at the first level
        /// with no matching child. A path of one element or none maps to the root panel.
        /// </summary>
        public DockingPanel FindPanelFromContent(DockingContent content)
        {
            DockingPanel panel = dockingPanel;
            if (content.DockingLayout.DockPath.Count > 1)
            {
                for (int index = 1; index < content.DockingLayout.DockPath.Count; index++)
                {
                    bool exist = false;
                    foreach (DockingPanel childPanel in panel.ChildPanels)
                    {
                        if (childPanel.Dock.Equals(content.DockingLayout.DockPath[index]))
                        {
                            panel = childPanel;
                            exist = true;
                            break;
                        }
                    }

                    if (!exist)
                    {
                        panel = null;
                        break;
                    }
                }
            }
            else
            {
                panel = dockingPanel;
            }

            return panel;
        }
        #endregion
        #region Events for internal Controls

        /// <summary>
        /// These three handlers re-raise the panel's events as this pane's own, with the pane as
        /// sender and the same arguments. With no subscribers, nothing is raised.
        /// </summary>
        void dockingPanel_ClearDockGridPanel(object sender, EventArgs e)
        {
            if (ClearDockingPane != null)
                ClearDockingPane(this, e);
        }

        void dockingPanel_DockingTypeToVisibleToFloating(object sender, DockingDragFloatingEventArgs e)
        {
            if (DockingTypeToVisibleToFloating != null)
                DockingTypeToVisibleToFloating(this, e);
        }

        void dockingPanel_DockingTypeVisibleToAutoHidden(object sender, DockingTypeChangedEventArgs e)
        {
            if (DockingTypeVisibleToAutoHidden != null)
                DockingTypeVisibleToAutoHidden(this, e);
        }
        #endregion
        #region Events for this Control (DockingPane)

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            Point currentPos = e.GetPosition(this);
            // While a drag is active, the handler resizes the pane from the pointer and returns
            // before the cursor logic.
            if (dragStart)
            {
                // Sizes start from the truncated actual size.
                double width = Math.Truncate(ActualWidth);
                double height = Math.Truncate(ActualHeight);

                if (dock.Equals(Dock.Left))
                {
                    // This reduces to the pointer's X plus SpliterLength / 2, so the middle of the
                    // strip follows the pointer: X = 200 gives a width of 200 + SpliterLength / 2.
                    width += currentPos.X - (width - Constants.SpliterLength / 2);
                    // The floor of ResizeLimit + SpliterLength keeps at least ResizeLimit of panel
                    // beside the strip.
                    Width = Math.Max(width, Constants.ResizeLimit + Constants.SpliterLength);
                }
                else if (dock.Equals(Dock.Right))
                {
                    // A Right pane grows by how far the pointer is left of where the drag started.
                    width += dragStartPos.X - currentPos.X;
                    Width = Math.Max(width, Constants.ResizeLimit + Constants.SpliterLength);
                }
                else if (dock.Equals(Dock.Top))
                {
                    height += currentPos.Y - (height - Constants.SpliterLength / 2);
                    Height = Math.Max(height, Constants.ResizeLimit + Constants.SpliterLength);
                }
                else if (dock.Equals(Dock.Bottom))
                {
                    height += dragStartPos.Y - currentPos.Y;
                    Height = Math.Max(height, Constants.ResizeLimit + Constants.SpliterLength);
                }
                e.Handled = true;

                return;
            }

            // Within SpliterLength of the inner edge the cursor becomes SizeWE or SizeNS, and
            // anywhere else Arrow. Mouse-down relies on this cursor to decide whether to start a
            // drag.
            if (dock.Equals(Dock.Left))
            {
                if (currentPos.X >= ActualWidth - Constants.SpliterLength)
                    Cursor = Cursors.SizeWE;
                else
                    Cursor = Cursors.Arrow;
            }
            else if (dock.Equals(Dock.Right))
            {
                if (currentPos.X <= Constants.SpliterLength)
                    Cursor = Cursors.SizeWE;
                else
                    Cursor = Cursors.Arrow;

            }
            else if (dock.Equals(Dock.Top))
            {
                if (currentPos.Y >= ActualHeight - Constants.SpliterLength)
                    Cursor = Cursors.SizeNS;
                else
                    Cursor = Cursors.Arrow;
            }
            else if (dock.Equals(Dock.Bottom))
            {
                if (currentPos.Y <= Constants.SpliterLength)
                    Cursor = Cursors.SizeNS;
                else
                    Cursor = Cursors.Arrow;
            }

            e.Handled = true;
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A drag starts only with the left button pressed and a non-Arrow cursor, which means
            // MouseMove last found the pointer over the strip.
            if (e.LeftButton.Equals(MouseButtonState.Pressed) && Cursor != null && !Cursor.Equals(Cursors.Arrow))
            {
                dragStartPos = e.GetPosition(this);
                // Capturing the mouse keeps move and up events coming to this pane even after the
                // pointer leaves it during the drag.
                CaptureMouse();
                dragStart = true;
                e.Handled = true;
            }
        }

        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (dragStart)
            {
                // Releasing capture and resetting the state means the next move only updates the
                // cursor.
                ReleaseMouseCapture();
                dragStartPos = new Point(0, 0);
                dragStart = false;
                e.Handled = true;
            }
        }
        #endregion
    }
}
