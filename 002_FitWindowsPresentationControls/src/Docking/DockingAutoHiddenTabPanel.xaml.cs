/*
 * Shows auto-hidden docking groups as a tab strip along one window edge. The constructor fixes the
 * edge, sets orientation, rotation angles, grid indices and margins to suit it, then binds the
 * group list to tabPanel and watches that list. Each change to the list shows or collapses the
 * strip, hooks a new group's content list so that emptied groups get removed, renumbers
 * TabGroupIndex by position and calls SaveLayout, which also runs on Loaded. ShowOverlayPanel
 * events from the inner tab controls are raised again with this panel as the sender.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

using System.Collections.ObjectModel;
using System.Collections.Specialized;


namespace Fit.Windows.Presentation.Controls.Docking
{
    public partial class DockingAutoHiddenTabPanel : UserControl
    {
        /// <summary>
        /// The constructor overwrites every one of these properties, so their registered defaults
        /// are never shown; they match the Bottom settings except for the two zero margins.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation",
            typeof(Orientation),
            typeof(DockingAutoHiddenTabPanel),
            new PropertyMetadata(Orientation.Horizontal));

        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle",
            typeof(double),
            typeof(DockingAutoHiddenTabPanel),
            new PropertyMetadata(0.0d));

        public static readonly DependencyProperty TitleAngleProperty =
            DependencyProperty.Register("TitleAngle",
            typeof(double),
            typeof(DockingAutoHiddenTabPanel),
            new PropertyMetadata(0.0d));

        public static readonly DependencyProperty TitleGridIndexProperty =
            DependencyProperty.Register("TitleGridIndex",
            typeof(int),
            typeof(DockingAutoHiddenTabPanel),
            new PropertyMetadata(1));

        public static readonly DependencyProperty IconAngleProperty =
            DependencyProperty.Register("IconAngle",
            typeof(double),
            typeof(DockingAutoHiddenTabPanel),
            new PropertyMetadata(0.0d));

        public static readonly DependencyProperty IconGridIndexProperty =
            DependencyProperty.Register("IconGridIndex",
            typeof(int),
            typeof(DockingAutoHiddenTabPanel),
            new PropertyMetadata(0));

        public static readonly DependencyProperty GroupMarginProperty =
            DependencyProperty.Register("GroupMargin",
            typeof(Thickness),
            typeof(DockingAutoHiddenTabPanel),
            new PropertyMetadata(new Thickness(0,0,0,0)));

        public static readonly DependencyProperty PanelMarginProperty =
            DependencyProperty.Register("PanelMargin",
            typeof(Thickness),
            typeof(DockingAutoHiddenTabPanel),
            new PropertyMetadata(new Thickness(0,0,0,0)));

        /// <summary>
        /// Holds the groups shown in the strip and serves as tabPanel's ItemsSource. The reference
        /// is read-only, so callers change the strip by adding and removing items, which drives the
        /// CollectionChanged handler.
        /// </summary>
        private readonly ObservableCollection<DockingContents> autoHiddenConetntList = new ObservableCollection<DockingContents>();

        /// <summary>
        /// Fixed at construction; SaveLayout writes it into any group whose DockPath is empty.
        /// </summary>
        private readonly Dock dock;

        public ObservableCollection<DockingContents> AutoHiddenConetntList
        {
            get { return this.autoHiddenConetntList; }
        }

        public Dock Dock {get{return this.dock;}}

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        public Double Angle
        {
            get { return (Double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }
        

        public Double TitleAngle
        {
            get { return (Double)GetValue(TitleAngleProperty); }
            set { SetValue(TitleAngleProperty, value); }
        }

        public int TitleGridIndex
        {
            get { return (int)GetValue(TitleGridIndexProperty); }
            set { SetValue(TitleGridIndexProperty, value); }
        }

        public Double IconAngle
        {
            get { return (Double)GetValue(IconAngleProperty); }
            set { SetValue(IconAngleProperty, value); }
        }

        public int IconGridIndex
        {
            get { return (int)GetValue(IconGridIndexProperty); }
            set { SetValue(IconGridIndexProperty, value); }
        }

        public Thickness GroupMargin
        {
            get { return (Thickness)GetValue(GroupMarginProperty); }
            set { SetValue(GroupMarginProperty, value); }
        }

        public Thickness PanelMargin
        {
            get { return (Thickness)GetValue(PanelMarginProperty); }
            set { SetValue(PanelMarginProperty, value); }
        }

        public event EventHandler<DockingTypeChangedEventArgs> ShowOverlayPanel;

        public DockingAutoHiddenTabPanel(Dock dock)
        {
            InitializeComponent();

            this.dock = dock;
            // Left and Right stack the tabs vertically and rotate them by 90 and 270 degrees, and
            // Bottom leaves them unrotated. Any other value, Top included, takes the last branch,
            // with 180 degrees and the icon at grid index 2.
            if (this.dock.Equals(Dock.Left))
            {
                Orientation = Orientation.Vertical;
                Angle = 90.0;
                TitleAngle = 0.0;
                TitleGridIndex = 1;
                IconAngle = -90.0;
                IconGridIndex = 0;
                GroupMargin = new Thickness(0, 2, 0, 0);
                PanelMargin = new Thickness(0, 2, 2, 2);
            }
            else if (this.dock.Equals(Dock.Right))
            {
                Orientation = Orientation.Vertical;
                Angle = 270.0;
                TitleAngle = -180.0;
                TitleGridIndex = 0;
                IconAngle = -270.0;
                IconGridIndex = 1;
                GroupMargin = new Thickness(0, 2, 0, 0);
                PanelMargin = new Thickness(2, 2, 0, 2);
            }
            else if (this.dock.Equals(Dock.Bottom))
            {
                Orientation = Orientation.Horizontal;
                Angle = 0.0;
                TitleAngle = 0.0;
                TitleGridIndex = 1;
                IconAngle = 0.0;
                IconGridIndex = 0;
                GroupMargin = new Thickness(2, 0, 0, 0);
                PanelMargin = new Thickness(2, 2, 2, 0);
            }
            else
            {
                Orientation = Orientation.Horizontal;
                Angle = 180.0;
                TitleAngle = -180.0;
                TitleGridIndex = 0;
                IconAngle = -180.0;
                IconGridIndex = 2;
                GroupMargin = new Thickness(2, 0, 0, 0);
                PanelMargin = new Thickness(2, 0, 2, 2);
            }
            // The handler is attached after all properties are set. The list is still empty here,
            // so the handler does not set the strip's Visibility until the first change.
            tabPanel.ItemsSource = this.autoHiddenConetntList;
            this.autoHiddenConetntList.CollectionChanged += new NotifyCollectionChangedEventHandler(autoHiddenConetntList_CollectionChanged);
        }

        private void autoHiddenConetntList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Collapsed rather than Hidden, so an empty edge takes no layout space.
            if (autoHiddenConetntList.Count.Equals(0))
                this.Visibility = System.Windows.Visibility.Collapsed;
            else
                this.Visibility = System.Windows.Visibility.Visible;
            // Hooks the content list of NewItems[0]; the removal of emptied groups in
            // Contents_CollectionChanged depends on this hook.
            if (e.Action.Equals(NotifyCollectionChangedAction.Add))
            {
                DockingContents contents = (DockingContents)e.NewItems[0];
                contents.Contents.CollectionChanged += new NotifyCollectionChangedEventHandler(Contents_CollectionChanged);
            }
            // The index is the group's position in the list. For example, with groups A, B and C,
            // removing B renumbers C's contents from 2 to 1.
            int index = 0 ;
            foreach (DockingContents contents in autoHiddenConetntList)
            {
                foreach (DockingContent content in contents.Contents)
                {
                    content.DockingLayout.TabGroupIndex = index;
                }
                index++;
            }
            // Runs after every change to the list, removals included.
            SaveLayout();
        }

        /// <summary>
        /// Any content change in a hooked group scans for the first group with no contents and
        /// removes it. That removal raises the list handler again, which renumbers and saves. At
        /// most one empty group is removed per call.
        /// </summary>
        private void Contents_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DockingContents remove = null;
            foreach (DockingContents contents in autoHiddenConetntList)
            {
                if (contents.Contents.Count.Equals(0))
                {
                    remove = contents;
                    break;
                }
            }
            if (remove != null)
                autoHiddenConetntList.Remove(remove);
        }

        /// <summary>
        /// Saves the layout once the control is loaded, so groups added before loading are also
        /// marked.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SaveLayout();
        }

        /// <summary>
        /// Marks each group AutoHidden, gives any group with no DockPath this panel's edge as its
        /// path, and calls SetContentLayout with a point whose two coordinates are NaN.
        /// </summary>
        public void SaveLayout()
        {
            foreach (DockingContents contents in this.autoHiddenConetntList)
            {
                contents.DockingType = DockingType.AutoHidden;
                if(contents.DockPath.Count.Equals(0))
                    contents.DockPath.Add(this.Dock);
                contents.SetContentLayout(new Point(double.NaN, double.NaN));
            }
        }

        /// <summary>
        /// The sender is a Grid whose first child must be a DockingAutoHiddenTabControl, or the
        /// cast throws InvalidCastException.
        /// </summary>
        private void DockingAutoHiddenTabControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded comes again after each re-attach, so the handler is taken off before it is
            // put on.
            DockingAutoHiddenTabControl tabControl = (DockingAutoHiddenTabControl)((Grid)sender).Children[0];
            tabControl.ShowOverlayPanel -= new EventHandler<DockingTypeChangedEventArgs>(DockingAutoHiddenTabControl_ShowOverlayPanel);
            tabControl.ShowOverlayPanel += new EventHandler<DockingTypeChangedEventArgs>(DockingAutoHiddenTabControl_ShowOverlayPanel);
        }

        /// <summary>
        /// Passes the same event args on unchanged and replaces only the sender with this panel;
        /// nothing happens when no one has subscribed.
        /// </summary>
        private void DockingAutoHiddenTabControl_ShowOverlayPanel(object sender, DockingTypeChangedEventArgs e)
        {
            if (this.ShowOverlayPanel != null)
                this.ShowOverlayPanel(this, e);
        }
    } 
}
