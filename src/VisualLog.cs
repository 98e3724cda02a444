/*
 * Builds an on-screen debug overlay on first use of instance: a GameObject with its own root,
 * camera, top-left anchor and panel, holding draggable Boards that stack named text widgets.
 * addLabel and addCounter look up a widget by name on a board, defaulting to the first board
 * created, and either create a UILabel for it or update its value. The static ENABLED flag decides
 * in Awake whether the overlay is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class VisualLog : MonoBehaviour
{
	/// <summary>
	/// Read in Awake, which runs while CreateGameObject adds the component, so it must be set
	/// before the first access to instance.
	/// </summary>
	public static bool ENABLED = false;

	// Defaults
	public const int DEFAULT_DEPTH_TEXT = 100;
	public const int DEFAULT_DEPTH_BACKGROUND = 110;

	public UIPanel panelTopLeft;

	private UIFont defaultFont;
	private Board defaultBoard;
	private List<Board> boardList;


	protected static VisualLog _instance;
	public static VisualLog instance
	{
		get
		{
			// Reading instance is enough to build the overlay when none exists.
			if(_instance == null)
			{
				CreateGameObject();
			}
			
			return _instance;
		}
	}

	public VisualLog()
	{
		_instance = this;
	}

	public static void Instantiate() {
		_instance = instance;
	}

	private static void CreateGameObject()
	{
		GameObject go = new GameObject("_VISUAL_LOG");
		go.layer = LayerMask.NameToLayer("2D");
		_instance = go.AddComponent<VisualLog>();
		
		UIRoot root = go.AddComponent<UIRoot>();
		root.automatic = false;
		// With automatic off, the root scales the UI to a fixed height of 890.
		root.manualHeight = 890;
		
		Camera cam = NGUITools.AddChild<Camera>(go);
		cam.depth = DEFAULT_DEPTH_TEXT;
		cam.backgroundColor = Color.grey;
		// The camera renders only the overlay's layer, and with depth 100 and depth-only clearing
		// it draws over cameras of lower depth.
		cam.cullingMask = 1 << go.layer;
		cam.orthographicSize = 1;
		cam.orthographic = true;
		cam.nearClipPlane = -2;
		cam.farClipPlane = 2;
		cam.clearFlags = CameraClearFlags.Depth;
		cam.gameObject.AddComponent<UICamera>();

		// Create an anchor for the top left corner
		UIAnchor anchorTopLeft = NGUITools.AddChild<UIAnchor>(cam.gameObject);
		anchorTopLeft.name = "Anchor TopLeft";
		anchorTopLeft.side = UIAnchor.Side.TopLeft;
		anchorTopLeft.uiCamera = cam;

		_instance.panelTopLeft = NGUITools.AddChild<UIPanel>(anchorTopLeft.gameObject);
		
		// Create a font for text and stuff
		_instance.SetFont("Trajan24");

		// Create bord list
		_instance.boardList = new List<Board>();
		
		// Add the first one
		_instance.createBoard();
	}
	
	#region Auxiliary functions
	public static UIFont getFontByName(string fontName)
	{
		// Searches every loaded UIFont by exact name and returns the first match, or null.
		UIFont[] fonts = Resources.FindObjectsOfTypeAll(typeof(UIFont)) as UIFont[];
		
		for (int i = 0, imax = fonts.Length; i < imax; ++i)
		{
			UIFont font = fonts[i];
			if (font.name == fontName)
				return font;
		}
		return null;
	}
	
	public static UIAtlas getAtlasByName(string atlasName)
	{
		UIAtlas[] atlases = Resources.FindObjectsOfTypeAll(typeof(UIAtlas)) as UIAtlas[];
		
		for (int i = 0, imax = atlases.Length; i < imax; ++i)
		{
			UIAtlas atlas = atlases[i];
			if (atlas.name == atlasName)
				return atlas;
		}
		return null;
	}
	#endregion
	
	// Control
	private void Awake()
	{
		this.enabled = ENABLED;
		gameObject.SetActive(ENABLED);
	}
	
	public void SetFont(string fontName)
	{
		// Falls back to the first loaded font when the name is not found; with no fonts at all,
		// defaultFont stays null.
		_instance.defaultFont = getFontByName(fontName);

		if(_instance.defaultFont == null)
		{
			Log.Warning("Font '" + fontName + "' does not exist, trying to use other...");
			
			UIFont[] fonts = Resources.FindObjectsOfTypeAll(typeof(UIFont)) as UIFont[];

			if (fonts.Length > 0)
			{
				Log.Warning("Now using font '" + fonts[0].name + "'");
				_instance.defaultFont = fonts[0];
			}
			else
			{
				Log.Error("Could not find any available font");
			}
		}
	}

	#region Producer functions
	public VisualLog.Label addLabel(string name, string value = null, VisualLog.Board board = null)
	{
		if(value == null)
		{
			// A missing value becomes the frame number, e.g. "[t120]", showing when the label was
			// last touched.
			value = "[t" + Time.frameCount + "]";
		}

		if(board == null)
		{
			board = _instance.defaultBoard;
		}

		VisualLog.Widget w = board.findWidgetByName(name);

		if(w == null)
		{
			UILabel label = NGUITools.AddWidget<UILabel>(board.gameObject); 
			label.font = _instance.defaultFont;
			label.MakePixelPerfect();
			label.pivot = UIWidget.Pivot.TopLeft;
			label.depth = DEFAULT_DEPTH_TEXT;

			w = new VisualLog.Label(label, board);
			w.name = name;
			w.value = value;
			
			board.AddWidget(w);
		}
		else
		{
			// An existing label only gets new text; layout and board size are recalculated only
			// when a widget is added.
			w.value = value;
		}

		return w as VisualLog.Label;
	}
	
	public VisualLog.Label addCounter(string name, VisualLog.Board board = null)
	{
		if(board == null)
		{
			board = _instance.defaultBoard;
		}
		
		VisualLog.Widget w = board.findWidgetByName(name);
		
		if(w == null)
		{
			UILabel label = NGUITools.AddWidget<UILabel>(board.gameObject); 
			label.font = _instance.defaultFont;
			label.MakePixelPerfect();
			label.pivot = UIWidget.Pivot.TopLeft;
			label.depth = DEFAULT_DEPTH_TEXT;
			
			w = new VisualLog.Label(label, board);
			w.name = name;
			w.value = "1";
			
			board.AddWidget(w);
		}
		else
		{
			// Later calls add one, so "3" becomes "4"; int.Parse throws if a widget with this name
			// holds a non-numeric value.
			w.value = (int.Parse(w.value) + 1).ToString();
		}
		
		return w as VisualLog.Label;
	}
	#endregion


	public void createBoard()
	{
		Board board = new Board(_instance.panelTopLeft.gameObject);
		// Only the first board becomes the default and is moved down 45 units; later boards keep
		// the panel origin.
		if(boardList.Count == 0)
		{
			_instance.defaultBoard = board;
			board.gameObject.transform.localPosition = Vector3.down * 45; ///USED TO STAY OUTISDE THE CHATBOX WHICH ALWAYS SHOWS 
		}

		_instance.boardList.Add(board);
	}
	
	#region Visual Log representation
	public class Board
	{
		public UISprite background;
		
		// Title Bar
		private GameObject titleBar;
		
		// Widgets/Labels
		private GameObject widgetContainer = null;
		private List<Widget> widgetList = new List<Widget>();
		
		// Drag
		private BoxCollider dragCollider = null;
		
		// GameObject
		private GameObject _gameObject;
		public GameObject gameObject
		{
			get
			{
				return _gameObject;
			}
		}
		
		public Board(GameObject parent)
		{
			// The board root carries a BoxCollider and a UIDragObject targeting itself so it can
			// be dragged; UpdateBoardDimensions sizes the collider.
			_gameObject = NGUITools.AddChild(parent);
			_gameObject.name = "Board";
			
			dragCollider = _gameObject.AddComponent<BoxCollider>();
			UIDragObject dragObject = _gameObject.AddComponent<UIDragObject>();
			dragObject.target = _gameObject.transform;
			
			//AddTitlebar
			createTitleBar();
			
			// Add background/Frame
			background = NGUITools.AddSprite(_gameObject, getAtlasByName("MainUI"), "white");
			// Pivoted top-left, so scaling grows the background right and down from the board
			// origin.
			background.gameObject.name = "Background";
			background.color = Color.black;
			background.alpha = 0.6f;
			background.pivot = UIWidget.Pivot.TopLeft;
			background.depth = DEFAULT_DEPTH_BACKGROUND;
		}
		
		private void createTitleBar()
		{
			titleBar = NGUITools.AddChild(_gameObject);
			titleBar.name = "Title Bar";
		}
		
		public void AddWidget(Widget w)
		{
			// Each addition re-lays out every widget and resizes the background and collider.
			widgetList.Add(w);
			
			UpdateWidgetsPositions();
			UpdateBoardDimensions();
		}
		
		public Widget findWidgetByName(string name)
		{
			foreach(Widget w in widgetList)
			{
				if(w.name == name)
				{
					return w;
				}
			}
			
			return null;
		}
		
		private void UpdateWidgetsPositions()
		{
			for(int i = 0 ; i < widgetList.Count ; i++)
			{
				// Each widget sits i times its own height below the origin: with 20-unit rows the
				// third lands at y = -40.
				widgetList[i].transform.localPosition = ((float)i) * Vector3.down * widgetList[i].size.y;
			}
		}
		
		private void UpdateBoardDimensions()
		{
			float maxXSize = 0, ySize = 0;
			foreach(Widget w in widgetList)
			{
				if(w.size.x > maxXSize)
				{
					maxXSize = w.size.x;
				}
				ySize += w.size.y;
			}
			
			// Scaled 10% past the content: widest 100 and total height 40 give 110 by 44.
			background.transform.localScale = new Vector3(maxXSize * 1.1f, ySize * 1.1f, 0);
			
			// The same content gives a collider centred at (50, -20) spanning 100 by 40, matching
			// the top-left pivot.
			dragCollider.center = new Vector3(maxXSize / 2, -ySize / 2, DEFAULT_DEPTH_BACKGROUND);
			dragCollider.extents = new Vector3(maxXSize / 2, ySize / 2, 1);
		}
	}
	
	
	public abstract class Widget
	{
		public Widget(Board board)
		{
			_board = board;
		}
		
		protected Board _board;
		public virtual Board board
		{
			get
			{
				return _board;
			}
		}
		
		protected string _name;
		public virtual string name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}
		
		protected string _value;
		/// <summary>
		/// Plain storage here; Label overrides the setter to refresh its text.
		/// </summary>
		public virtual string value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}
		
		public abstract GameObject gameObject
		{
			get;
		}

		public abstract Transform transform
		{
			get;
		}

		public abstract Vector2 size
		{
			get;
		}
	}


	public class Label : Widget
	{
		private UILabel _label;

		public Label(UILabel label, Board board)
			: base(board)
		{
			_label = label;
		}

		public override GameObject gameObject
		{
			get
			{
				return _label.gameObject;
			}
		}

		public override Transform transform 
		{
			get
			{
				return _label.transform;
			}
		}

		public override Vector2 size
		{
			get
			{
				// Printed text size times the label's local scale, recomputed on each read, so
				// layout follows the current text.
				return new Vector2(	_label.font.CalculatePrintedSize(_label.text, true, UIFont.SymbolStyle.Colored).x * _label.transform.localScale.x,
				                   	_label.font.CalculatePrintedSize(_label.text, true, UIFont.SymbolStyle.Colored).y * _label.transform.localScale.y);
			}
		}

		public override string value 
		{
			set
			{
				// Text refreshes only when value is set, so name must be assigned first, as
				// addLabel and addCounter do.
				_value = value;
				UpdateText();
			}
		}

		void UpdateText()
		{
			_label.gameObject.name = "[LABEL] " + _name;
			// Shown as "name: value", e.g. "fps: 60".
			_label.text = _name + ": " + _value;
		}
	}
	#endregion
}
