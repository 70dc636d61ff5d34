using System;
using Solvelin.Ace;


namespace Solvelin.Ace.UI
{
	#region Ace Bridges

    /// <summary>
    /// A bridge type can be source of information, destination or both.
    /// </summary>
    [Flags()]
    public enum AceBridgeType
    {
        /// <summary>
        /// This bridge is not connected any source or destination.
        /// </summary>
        None = 0,
        /// <summary>
        /// This bridge is used for pulling information from a source.
        /// </summary>
        Source = 0x01, 
        /// <summary>
        /// This bridge is meant to receive data from a source.
        /// </summary>
        Destination = 0x02, 
        /// <summary>
        /// Both source and destination. All of the data of this source is passed to the destination.
        /// </summary>
        All = 0x03
    } 
	#endregion

	#region Ace Controls
   
    /// <summary>
    /// Defines which IxnelixControls ca be opened in a Window
    /// </summary>
    [Flags()]
    public enum IxnelixControlUsage
    {
        /// <summary>
        /// No use
        /// </summary>
        None = 0x00, 
        /// <summary>
        /// Showing Data of some rows from tables
        /// </summary>
        ShowingData = 0x01, 
        /// <summary>
        /// As a tool to perform some operations on one or more records
        /// </summary>
        Tool = 0x02, 
        /// <summary>
        /// Allows new records to be added
        /// </summary>
        AllowNew = 0x04, 
        /// <summary>
        /// Just add a visual clue that the object is not empty
        /// </summary>
        VisualClue = 0x08, 
        /// <summary>
        /// Default
        /// </summary>
        Default = 0x03, 
        /// <summary>
        /// All
        /// </summary>
        All = 0xFFFF
    } 
	#endregion
	
	public enum SplitterBarWidth
    {
        [GlobalizedDescription( "עבה" )]
        Thick,
        [GlobalizedDescription( "דק" )]
        Thin
    }


	#region Ace Application

	#region Application Events

	#region Application Event type

    /// <summary>
    /// Ace Application Events
    /// </summary>
    public enum AceApplicationEventType
    {
        /// <summary>
        /// Application is loading...
        /// </summary>
        Starting,
        /// <summary>
        /// Application loaded
        /// </summary>
        Started,
        /// <summary>
        /// A new zone created
        /// </summary>
        ZoneCreated,
        /// <summary>
        /// A zone was deleted
        /// </summary>
        ZoneDeleted,
        /// <summary>
        /// Another zone was selected (GotFocus event)
        /// </summary>
        SelectedZoneChanged,
        /// <summary>
        /// A new window has been created
        /// </summary>
        WindowCreated,
        /// <summary>
        /// A window was added to the zone
        /// </summary>
        WindowAddedToZone,
        /// <summary>
        /// A window about to be removed from the zone
        /// </summary>
        WindowRemovingFromZone,
        /// <summary>
        /// A window was removed from the zone
        /// </summary>
        WindowRemovedFromZone,
        /// <summary>
        /// A new page was created
        /// </summary>
        PageCreated,
        /// <summary>
        /// A page was added to the window
        /// </summary>
        PageAddedToWindow,
        /// <summary>
        /// A page was removed from the window
        /// </summary>
        PageRemovedFromWindow,
        /// <summary>
        /// A new article was created
        /// </summary>
        ArticleCreated,
        /// <summary>
        /// An article was added to the window
        /// </summary>
        ArticleAddedToPage,
        /// <summary>
        /// An article was removed from the page
        /// </summary>
        ArticleRemovedFromPage,
        /// <summary>
        /// A new control was created
        /// </summary>
        ControlCreated,
        /// <summary>
        /// A control was added to an article
        /// </summary>
        ControlAddedToArticle,
        /// <summary>
        /// A control was removed from an article
        /// </summary>
        ControlRemovedFromArticle,
        /// <summary>
        /// A control was added to a page
        /// </summary>
        ControlAddedToPage,
        /// <summary>
        /// A control was removed from a page
        /// </summary>
        ControlRemovedFromPage,
        /// <summary>
        /// A control was closed on user request
        /// </summary>
        ControlClosed,
        /// <summary>
        /// A property of the selected control changed, or 
        /// a user interface operation that changes a control's
        /// user settings occurred.
        /// </summary>
        ControlPropertyChanged,
        /// <summary>
        /// A property of the application's global options changed
        /// </summary>
        OptionsPropertyChanged,
        /// <summary>
        /// A new control has been created by the USER. We don't allow the
        /// user to create AceBridges and AceProviders.
        /// </summary>
        ControlCreatedByUser,
        /// <summary>
        /// Application is about to write its layout to the file
        /// </summary>
        SavingLayout,
        /// <summary>
        /// Application has saved its layout to a file
        /// </summary>
        LayoutSaved,
        /// <summary>
        /// Application is about to read its layout from a file
        /// </summary>
        LoadingLayout,
        /// <summary>
        /// Application has successfully loaded its layout from a file
        /// </summary>
        LayoutLoaded,
        /// <summary>
        /// An AceBridge object was added to the collection
        /// </summary>
        BridgeCreated,
        /// <summary>
        /// An AceBridge object was removed from the collection
        /// </summary>
        BridgeRemoved,
        /// <summary>
        /// An article became the active one
        /// </summary>
        ArticleBecameActive,
        /// <summary>
        /// A navigation command was executed
        /// </summary>
        LinkNavigated,
        /// <summary>
        /// About to exit the application
        /// </summary>
        Exiting,
        /// <summary>
        /// The user hit a link on a title bar
        /// </summary>
        TitleLinkClicked,
        /// <summary>
        /// The user HAS HIT (not yet) LEFT CLICKED on the link on a title bar
        /// </summary>
        TitleLinkBeforeDrag,
        /// <summary>
        /// The user dbl clicked on a Title bar
        /// </summary>
        TitleDoubleClick,
        /// <summary>
        /// Drawn panel opened (not yet, but about to open)
        /// </summary>
        DrawnPanelOpened,
        /// <summary>
        /// Saving a control's template
        /// </summary>
        SavingControlTemplate,
        /// <summary>
        /// All the control types loaded (this is because ticker has to be activated after this to work properly)
        /// </summary>
        ControlTypesLoaded,
        /// <summary>
        /// Aspect to update daily
        /// </summary>
        AceDailyUpdate,
        /// <summary>
        /// A IxnelixControl is docked to another IxnelixControl
        /// </summary>
        ControlDockChanged
    } 
	#endregion

	public delegate void NewControlClickEventHandler (object sender, NewControlClickEventArgs e);
	public delegate void TabChangeEventHandler (object sender, TabChangeEventArgs e);
	public delegate void DragSourceHelperEventHandler (object sender, DragSourceHelperEventArgs e);
	
	public delegate void TitleBarCaptionEventHandler (object sender, TitleBarCaptionEventArgs e);

	#endregion

	public enum MaximizeType
    {
        InsideParent,
        NewNotebookInCurrentScreen,
        NewNotebookInOtherScreen
    }

    public enum SaveOnExit
    {
        [GlobalizedDescription( "Yes")]Yes,
        [GlobalizedDescription( "No")]No,
        [GlobalizedDescription( "Prompt")]Prompt
    }

    public enum AllowWindowClose
    {
        [GlobalizedDescription( "כן")]Yes,
        [GlobalizedDescription( "לא")]No,
        [GlobalizedDescription( "שאל")]Prompt
    }

    public enum FadeOnExit
    {
        [GlobalizedDescription( "FadeOnExitGradual")]Gradual,
        [GlobalizedDescription( "FadeOnExitImmediate")]Immediate,
        [GlobalizedDescription( "FadeOnExitNone")]None
    }

    public enum DetailsWindowType
    {
        [GlobalizedDescription( "לא")]None,
        [GlobalizedDescription( "נייר")]Item,
        [GlobalizedDescription( "חשבון")]Account
    }

    public enum NavigateOptions
    {
        Default,
        SameArticle,
        NewArticle
    }

	#endregion

    #region messages

    /// <summary>
    /// Control Buttons for MessageBox
    /// </summary>
    public enum AceMessageBoxButtons
    {
        Ok,
        OkSample,
        OkShow,
        OkCancel,
        YesNo,
        YesNoCancel
    }

    /// <summary>
    /// Represents the result of a MessageBox.Show() command.
    /// </summary>
    public enum AceMessageBoxResult
    {
        [EnumDisplayName("אשר")]Ok,
        [EnumDisplayName("דוגמא")]Sample,
        [EnumDisplayName("הצג")]Show,
        [EnumDisplayName("בטל")]Cancel,
        [EnumDisplayName("כן")]Yes,
        [EnumDisplayName("לא")]No
    }
    #endregion messages

    #region Layout

    public enum ActAsButton
    {
        No,
        WholeControl,
        JustArrow
    }

    public enum DrawnPanelStatus
    {
        Open,
        Opening,
        Closed,
        Closing
    }

    public enum Edge
    {
        Left,
        Top,
        Right,
        Bottom
    }

    public enum FrameWinTilePos
    {
        Regular,
        Bottom,
        OnTop
    }

    public enum GradientColoring
    {
        LightBackToBack,
        LightBackToDarkBack,
        BackToDarkBack,
        BackToGradientColor,
        LightBackToGradientColor
    }

    public enum ImageAlignment
    {
        Near,
        Far
    }

    public enum MultiTabIxnelixControlOrientation
    {
        [GlobalizedDescription( "ימין מעלה")]RightTop = 7,
        [GlobalizedDescription( "ימין מטה")]RightBottom = 8,
        [GlobalizedDescription( "שמאל מעלה")]LeftTop = 5,
        [GlobalizedDescription( "שמאל מטה")]LeftBottom = 6,
        [GlobalizedDescription( "למעלה שמאל")]TopLeft = 1,
        [GlobalizedDescription( "למעלה ימין")]TopRight = 2,
        [GlobalizedDescription( "למטה שמאל")]BottomLeft = 3,
        [GlobalizedDescription( "למטה ימין")]BottomRight = 4,
        [GlobalizedDescription( "ללא לשוניות")]None = -1
    }

    public enum IxnelixNotebookViewState
    {
        Normal,
        Minimized
    }

    public enum TileDirection
    {
        Horizontal,
        Vertical
    }

    public enum ToolStripColorPickerDisplayType
    {
        NormalImage,
        NormalImageAndText,
        UnderLineAndImage,
        UnderLineAndText,
        UnderLineTextAndImage,
        UnderLineOnly,
        None,
        Text
    }

    #endregion Layout
}
