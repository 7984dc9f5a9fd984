/*
 * Builds and restyles one tile of a grid map in Unity. Initialize places the tile, reads the
 * manager's variable dictionary to decide whether the tile starts revealed, and finds its floor
 * child. ApplyMapTexture then picks textures and sorting orders by piece group, and passes
 * obstacle tiles to one of three wall builders chosen by the map's wall sprite type. Show later
 * reveals an unseen tile with coroutines that brighten its floor and wall renderers over several
 * frames, while SetMiniMap recolors the tile's minimap floor for whatever occupies it; each tile
 * also carries its own AstarParams.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalvabex.MapBase;
using Jalvabex.Utils;

/// <summary>
/// Initialize must run before ApplyMapTexture, which reads the PieceTypeGroupParam, MapFloor and
/// IsVisible values that Initialize sets.
/// </summary>
public abstract class MapPiece<T> : MapBase<T> where T : MapManager<T> {
  
  /* Static Parameters ________________________________________*/
  
  // Floor
  protected static readonly string START_TEX_PATH = "2DImage/QuestMap/Start";
  protected static readonly string GOAL1_TEX_PATH = "2DImage/QuestMap/Goal1";
  protected static readonly string GOAL2_TEX_PATH = "2DImage/QuestMap/Goal2";
  /// <summary>
  /// SetSortingOrderFloor computes floor orders as -(type - 3) * offset - 40. Road1 (4) at the
  /// visible offset 3 gets -43 and Road2 gets -46; the offsets below keep the layers of one tile
  /// apart.
  /// </summary>
  protected static readonly int FLOOR_SORT_ORDER_BASE = 40;
  /// <summary>
  /// The invisible offset puts a road one step below its visible order: Road1 gets -44 instead of
  /// -43.
  /// </summary>
  protected static readonly int FLOOR_SORT_ORDER_INVISIBLE = 4;
  protected static readonly int FLOOR_SORT_ORDER_VISIBLE = 3;
  /// <summary>
  /// The additive overlay of Start and Goal sorts above their floor: Start (100) gets -234 for the
  /// overlay against -331 for the floor.
  /// </summary>
  protected static readonly int FLOOR_SORT_ORDER_ADDITIVE = 2;
  /// <summary>
  /// Used for the FloorAnimation renderer on rainy roads; Road1 gets 1 * 1 + 40, giving -41.
  /// </summary>
  protected static readonly int FLOOR_SORT_ORDER_RAIN = 1;
  
  // Wall
  protected static readonly int OBSTACLE_SORT_ORDER_BASE = 20;
  /// <summary>
  /// Wall orders use the same formula with base 20. For Obstacle1 the factor is -2, so Left gives
  /// -12, Right -14, Up -16, Down -10 and Roof -8.
  /// </summary>
  protected static readonly int OBSTACLE_SORT_ORDER_WALL_LEFT = 4;
  /// <summary>
  /// Used only by ApplyWallSpriteRoad with ignorePieceType, which fixes the factor at -2: 2 - 20 =
  /// -18.
  /// </summary>
  protected static readonly int OBSTACLE_SORT_ORDER_WALL = 1;
  protected static readonly int OBSTACLE_SORT_ORDER_WALL_RIGHT = 3;
  protected static readonly int OBSTACLE_SORT_ORDER_WALL_UP = 2;
  protected static readonly int OBSTACLE_SORT_ORDER_WALL_DOWN = 5;
  protected static readonly int OBSTACLE_SORT_ORDER_ROOF = 6;
  /// <summary>
  /// Applied to RoofAnimation through SetSortingOrderFloor. Obstacle1 gets 14 - 20 = -6, just above
  /// its roof at -8.
  /// </summary>
  protected static readonly int OBSTACLE_SORT_ORDER_RAIN = 7;
  
  // Visible
  protected static readonly float FLOOR_SHOW_SPEED = 2.0f;

  // Standard
	public static readonly float FLOOR_BASE_HEIGHT = -42.5f;
  /// <summary>
  /// ApplyWallBox sets the obstacle's local Y to FLOOR_BASE_HEIGHT + HEIGHT_SCALE_RATIO * height,
  /// so height 1 puts it at -12.5 and height 2 at 17.5.
  /// </summary>
  public static readonly float HEIGHT_SCALE_RATIO = 30.0f;
  
  /* Public Parameters ________________________________________*/
  
  // Indication
  public GameObject miniMapFloor;
  public GameObject miniMapObj;
  
  // PieceType
  public PieceType PieceTypeParam;
  /// <summary>
  /// GetPieceTypeGroup derives this from PieceTypeParam during Initialize, and ApplyMapTexture
  /// switches on the group rather than on the raw type.
  /// </summary>
  public PieceTypeGroup PieceTypeGroupParam;

  // Textures
  public MapCard<T> MapObject;
  /// <summary>
  /// Holds the grid coordinates passed to Initialize; it builds the height variable key and the
  /// missing-texture log lines.
  /// </summary>
  public MapUtil.Point Point;
  public bool IsProgressPossible;
  public Texture TextureTop;
  public Texture TextureSide1;
  public Texture TextureSide2;

  // Components
  public Transform MapFloor;
  /// <summary>
  /// Initialize finds this for the types it lists, and ApplyMapTexture and Show look it up again
  /// when it is still null.
  /// </summary>
  public Transform MapObstacle;
  public Transform MapRoof;
  
  // Visible
  protected string textureFloorKey;
  /// <summary>
  /// Starts false. Initialize sets it from the saved reveal flag, or forces it true when the floor
  /// is active and the whole map is open; Show sets it true before animating, so each reveal runs
  /// once.
  /// </summary>
  public bool IsVisible = false;
  
  // Params of A*
  public AstarParams AstarData;

  /* Constructor ________________________________________*/
  protected MapPiece() {
  }
  
  /* Initialize ________________________________________*/
  public virtual void Initialize(T mapManager, int x, int y, PieceType pieceType, Transform parent) {
    base.Initialize(mapManager);
    
    // The saved key is "is_map_open" + x + "_" + y, for example "is_map_open3_5" for tile (3, 5),
    // and it records whether the tile has been revealed.
    var variableDic = mapManager.MapParams.VariableDic;
    // Cleared here so that ShowFloor skips its final sorting step unless the Road branch of
    // ApplyMapTexture later assigns a floor key.
    textureFloorKey = string.Empty;
    AstarData = new AstarParams();
    
    // Transform parameters
    Point = new MapUtil.Point(x, y);
    PieceTypeParam = pieceType;
    name = x + "_" + y;
    transform.SetParent (parent);
    // Larger x moves the tile toward negative X and larger y toward positive Z; for (2, 1) the
    // position is (-2 * PIECE_SIZE, 0, PIECE_SIZE).
    transform.localPosition = new Vector3((-x) * Map<T>.PIECE_SIZE, 0.0f, y * Map<T>.PIECE_SIZE);
    
    // A stored non-empty value reveals the tile and a stored empty string hides it. A stored null
    // leaves IsVisible unchanged.
    if (variableDic.Contains ("is_map_open" + x + "_" + y) && variableDic [("is_map_open" + x + "_" + y)] != null) {
      IsVisible = variableDic ["is_map_open" + x + "_" + y].ToString ().Equals (string.Empty) ? false : true;
    }
    
    // A tile with no saved entry at all counts as revealed.
    if (!IsVisible && !variableDic.Contains ("is_map_open" + x + "_" + y)) {
      IsVisible = true;
    }

    // Find components
    GetPieceTypeGroup ();
    // GetPieceTypeGroup, called just above, sets PieceTypeGroupParam. Here only Start, Goal and
    // Road types get a minimap floor, so SetMiniMap returns early for obstacles. Road7 and None
    // match no case and leave MapFloor as it was.
    switch (PieceTypeParam)
    {
      case PieceType.Start:
        miniMapFloor = transform.FindChild ("FloorMini").gameObject;
        MapFloor = transform.FindChild("Floor");
        MapUtil.SetColor (miniMapFloor.GetComponent<Renderer> (), Map<T>.MINIMAP_START_COLOR);
        break;
      case PieceType.Goal:
        miniMapFloor = transform.FindChild ("FloorMini").gameObject;
        MapFloor = transform.FindChild("Floor");

        break;
      case PieceType.Road1:
      case PieceType.Road2:
      case PieceType.Road3:
      case PieceType.Road4:
      case PieceType.Road5:
      case PieceType.Road6:
        miniMapFloor = transform.FindChild ("FloorMini").gameObject;
        MapFloor = transform.FindChild("Floor");
        break;
      case PieceType.Obstacle1:
      case PieceType.Obstacle2:
      case PieceType.Obstacle3:
        MapFloor = transform.FindChild("Floor");
        break;
    }
    
    // When the tile is revealed or the whole map is open, an active floor is tinted white and
    // IsVisible is forced true. IsMapAllOpen alone is enough to mark every active floor visible.
    if (IsVisible || mapManager.MapParams.IsMapAllOpen) {
      if (MapFloor != null) {
        if (MapFloor.gameObject.activeInHierarchy) {
          IsVisible = true;
          var rendererTemp = MapFloor.GetComponent<Renderer> ();
          MapUtil.SetColor (rendererTemp, Color.white);
        }
      }
    }

    // The collider stays enabled only when UsePathFinding is set.
    var boxCollider = GetComponent<BoxCollider> ();
    if (!mapManager.MapParams.UsePathFinding && boxCollider != null) {
      boxCollider.enabled = false;
    }
  }
  
  /// <summary>
  /// Road1 to Road6, Start, Goal and the three obstacles map to their groups. Road7 and None fall
  /// through and keep the current PieceTypeGroupParam, which is Undefined by default, and that
  /// sends ApplyMapTexture to its error branch.
  /// </summary>
  private PieceTypeGroup GetPieceTypeGroup()
  {
    switch (PieceTypeParam)
    {
      case PieceType.Road1:
      case PieceType.Road2:
      case PieceType.Road3:
      case PieceType.Road4:
      case PieceType.Road5:
      case PieceType.Road6:
        PieceTypeGroupParam = PieceTypeGroup.Road;
        break;
      case PieceType.Start:
        PieceTypeGroupParam = PieceTypeGroup.Start;
        break;
      case PieceType.Goal:
        PieceTypeGroupParam = PieceTypeGroup.Goal;
        break;
      case PieceType.Obstacle1:
      case PieceType.Obstacle2:
      case PieceType.Obstacle3:
        PieceTypeGroupParam = PieceTypeGroup.Obstacle;
        break;
    }
    
    return PieceTypeGroupParam;
  }
  
  /* Apply Map Texture ________________________________________*/
  public void ApplyMapTexture() {
    // Element 0 of the key array prefixes floor textures, and the wall builders also use element 1
    // for walls and element 2 for roofs. Each key gets an index derived from the piece type
    // number.
    var mapTextureKeyArray = mapManager.Map.MapTextureKeyArray;
    
    string textureKey;
    Renderer rendererTemp;
    Transform transformTemp;
    switch (PieceTypeGroupParam)
    {
      case PieceTypeGroup.Start:
        if (MapFloor == null)
          MapFloor = transform.FindChild("Floor");
        
        rendererTemp = MapFloor.GetComponent<Renderer> ();
        // The floor takes the visible layer and the additive overlay sorts just above it; both
        // renderers get the same start texture.
        SetSortingOrderFloor (rendererTemp, FLOOR_SORT_ORDER_BASE, FLOOR_SORT_ORDER_VISIBLE);
        transformTemp = transform.FindChild("FloorAdditive");
        rendererTemp = transformTemp.GetComponent<Renderer> ();
        SetSortingOrderFloor (rendererTemp, FLOOR_SORT_ORDER_BASE, FLOOR_SORT_ORDER_ADDITIVE);
        
        MapUtil.SetTexture (MapFloor.GetComponent<Renderer> (), "_MainTex", (Texture2D)Resources.Load (START_TEX_PATH));
        MapUtil.SetTexture (transform.FindChild("FloorAdditive").GetComponent<Renderer>(), "_MainTex", (Texture2D)Resources.Load (START_TEX_PATH));
        break;
      case PieceTypeGroup.Goal:
        if (MapFloor == null)
          MapFloor = transform.FindChild("Floor");
        
        // The real goal textures appear only when the goal is not hidden and is either visible or
        // the whole map is open. Otherwise the floor shows a texture taken from MapTextureDic.
        if (!mapManager.MapParams.IsGoalHide && (mapManager.MapParams.IsGoalVisible || mapManager.MapParams.IsMapAllOpen)) {
          rendererTemp = MapFloor.GetComponent<Renderer> ();
          SetSortingOrderFloor (rendererTemp, FLOOR_SORT_ORDER_BASE, FLOOR_SORT_ORDER_VISIBLE);
          transformTemp = transform.FindChild("FloorAdditive");
          rendererTemp = transformTemp.GetComponent<Renderer> ();
          SetSortingOrderFloor (rendererTemp, FLOOR_SORT_ORDER_BASE, FLOOR_SORT_ORDER_ADDITIVE);

          MapUtil.SetTexture (MapFloor.GetComponent<Renderer> (), "_MainTex", (Texture2D)Resources.Load (GOAL1_TEX_PATH));
          MapUtil.SetTexture (transform.FindChild ("FloorAdditive").GetComponent<Renderer>(), "_MainTex", (Texture2D)Resources.Load (GOAL2_TEX_PATH));
        }
        else {
          rendererTemp = MapFloor.GetComponent<Renderer> ();
          SetSortingOrderFloor (rendererTemp, FLOOR_SORT_ORDER_BASE, FLOOR_SORT_ORDER_VISIBLE);
          transformTemp = transform.FindChild("FloorAdditive");
          rendererTemp = transformTemp.GetComponent<Renderer> ();
          SetSortingOrderFloor (rendererTemp, FLOOR_SORT_ORDER_BASE, FLOOR_SORT_ORDER_ADDITIVE);
          
          // The key is "load" plus the goal_visible_image value, or "load0" when that variable is
          // missing or empty; a value of 2 gives "load2". FloorAdditive is deactivated here, and
          // Show turns it back on unless IsGoalVisible or IsGoalHide is set.
          string key = "load";
          if (MapUtil.CheckKey ("goal_visible_image") && !mapManager.MapParams.VariableDic["goal_visible_image"].Equals(string.Empty))
            key += mapManager.MapParams.VariableDic["goal_visible_image"].ToString();
          else
            key += "0";
          
          MapUtil.SetTexture (MapFloor.GetComponent<Renderer> (), "_MainTex", mapManager.Map.MapTextureDic[key].Texture);
          transform.FindChild ("FloorAdditive").gameObject.SetActive (false);
        }
        
        break;
      case PieceTypeGroup.Road:
        if (MapFloor == null)
          MapFloor = transform.FindChild("Floor");
        
        // Road1 (4) gives index 0 and Road6 (9) gives index 5, so with key prefix P the keys run
        // from P0 to P5. The key is kept in textureFloorKey for ShowFloor.
        textureKey = mapTextureKeyArray [0] + ((int)(PieceTypeParam) - 4);
        textureFloorKey = textureKey;
        if (mapManager.Map.MapTextureDic.ContainsKey (textureKey)) {
          // Unrevealed roads, and revealed roads whose floor is inactive, sit one layer lower at
          // the invisible offset.
          if (IsVisible || mapManager.MapParams.IsMapAllOpen) {
            if (MapFloor != null && MapFloor.gameObject.activeInHierarchy) {
              rendererTemp = MapFloor.GetComponent<Renderer> ();
              SetSortingOrderFloor (rendererTemp, FLOOR_SORT_ORDER_BASE, FLOOR_SORT_ORDER_VISIBLE);
            }
            else {
              rendererTemp = MapFloor.GetComponent<Renderer> ();
              SetSortingOrderFloor (rendererTemp, FLOOR_SORT_ORDER_BASE, FLOOR_SORT_ORDER_INVISIBLE);
            }
          }
          else {
            rendererTemp = MapFloor.GetComponent<Renderer> ();
            SetSortingOrderFloor (rendererTemp, FLOOR_SORT_ORDER_BASE, FLOOR_SORT_ORDER_INVISIBLE);
          }
          
          // Only the two rain weather types move FloorAnimation to the rain offset.
          if (mapManager.MapParams.WeatherType == "rain" || mapManager.MapParams.WeatherType == "rainnight") {
            rendererTemp = transform.FindChild ("FloorAnimation").GetComponent<Renderer> ();
            SetSortingOrderFloor (rendererTemp, FLOOR_SORT_ORDER_BASE, FLOOR_SORT_ORDER_RAIN);
          }

          // This runs after the rain block, so when scrolling is on it replaces the rain order of
          // FloorAnimation with the visible one. The effect key uses the same index as the floor
          // key, for example "load_effect0" for Road1.
          string textureAnimationKey = "load_effect" + ((int)(PieceTypeParam) - 4);
          if (mapManager.MapParams.IsPieceFloorScroll && mapManager.Map.MapTextureDic.ContainsKey (textureAnimationKey)) {
            rendererTemp = transform.FindChild ("FloorAnimation").GetComponent<Renderer> ();
            MapUtil.SetTexture (rendererTemp, "_AnimationTex1", mapManager.Map.MapTextureDic [textureAnimationKey].Texture);
            MapUtil.SetFloat (rendererTemp, "_ScrollX", mapManager.MapParams.PieceFloorScrollX);
            MapUtil.SetFloat (rendererTemp, "_ScrollY", mapManager.MapParams.PieceFloorScrollY);
            MapUtil.SetFloat (rendererTemp, "_Power", mapManager.MapParams.PieceFloorScrollPower);
            MapUtil.SetColor (rendererTemp, mapManager.MapParams.PieceFloorScrollColor);
            SetSortingOrderFloor (rendererTemp, FLOOR_SORT_ORDER_BASE, FLOOR_SORT_ORDER_VISIBLE);
          }

          MapUtil.SetTexture (MapFloor.GetComponent<Renderer> (), "_MainTex", mapManager.Map.MapTextureDic [textureKey].Texture);
        }
        else {
          // When the floor key is missing, the tile's renderers keep their current settings and
          // only textureFloorKey has been set.
          Debug.Log ("Missing Texture " + Point.x + "_" + Point.y);
        }
        
        break;
      case PieceTypeGroup.Obstacle:
        // The child name is "Obstacle" followed by the enum name, for example "ObstacleBox" for
        // WALL_SPRITE_TYPE.Box, and the child is activated before the matching builder runs.
        if (MapObstacle == null)
          MapObstacle = transform.FindChild("Obstacle" + mapManager.Map.WallSpriteType);
        
        MapObstacle.gameObject.SetActive(true);
        
        switch (mapManager.Map.WallSpriteType)
        {
          case Map<T>.WALL_SPRITE_TYPE.Box:
            ApplyWallBox ();
            break;
          case Map<T>.WALL_SPRITE_TYPE.SpriteRoad:
            ApplyWallSpriteRoad ();
            break;
          case Map<T>.WALL_SPRITE_TYPE.Sprite:
            ApplyWallSprite ();
            break;
        }
        
        break;
      default:
        // Reached for groups that have no case, such as the Undefined group of a Road7 or None
        // piece.
        Debug.LogError("ApplyMapTexture Fatal Error.");
        break;
    }
  }
  
  /* Wall Box Sprite ________________________________________*/
  protected void ApplyWallBox() {
    // Obstacle types index their textures from 0: Obstacle1 uses suffix 0 and Obstacle3 uses
    // suffix 2, for floor, wall and roof alike.
    var mapTextureKeyArray = mapManager.Map.MapTextureKeyArray;
    
    var textureKeyFloor = mapTextureKeyArray [0] + ((int)(PieceTypeParam) - 1);
    var textureKeyWall = mapTextureKeyArray [1] + ((int)(PieceTypeParam) - 1);
    var textureKeyRoof = mapTextureKeyArray [2] + ((int)(PieceTypeParam) - 1);

    var variableDic = mapManager.MapParams.VariableDic;
    // A per-tile height variable, for example "map_height3_5", stretches the block vertically and
    // lifts it so that its base stays in line with the scale.
    string keyHeight = "map_height" + Point.x + "_" + Point.y;
    if (MapUtil.CheckKey(keyHeight) && !variableDic[keyHeight].Equals(string.Empty)) {
      float height = (float)Convert.ToDouble(variableDic[keyHeight].ToString());
      MapObstacle.localScale = new Vector3 (1, height, 1);
      MapObstacle.localPosition = new Vector3 (0, FLOOR_BASE_HEIGHT + HEIGHT_SCALE_RATIO * height, 0);
    }

    // Children are styled by name: Roof, RoofAnimation, and every other child is treated as a wall
    // face.
    for (int i = 0; i < MapObstacle.childCount; i++) {
      var child = MapObstacle.GetChild (i);

      if (child.name == "Roof") {
        if (mapManager.Map.MapTextureDic.ContainsKey (textureKeyRoof)) {
          SetSortingOrderObstacle(child.GetComponent<Renderer> (), OBSTACLE_SORT_ORDER_BASE, OBSTACLE_SORT_ORDER_ROOF, false);
          MapUtil.SetTexture (child.GetComponent<Renderer> (), "_MainTex", mapManager.Map.MapTextureDic [textureKeyRoof].Texture);
        }
        else {
          Debug.Log ("Missing Texture " + Point.x + "_" + Point.y);
        }
      }
      else if (child.name == "RoofAnimation") {
        // With rain, RoofAnimation on Obstacle1 sorts at -6, above the roof.
        if (mapManager.MapParams.WeatherType == "rain" || mapManager.MapParams.WeatherType == "rainnight") {
          SetSortingOrderFloor (child.GetComponent<Renderer> (), OBSTACLE_SORT_ORDER_BASE, OBSTACLE_SORT_ORDER_RAIN);
        }
        
        // The roof effect key uses the obstacle index, for example "roof_effect0" for Obstacle1.
        string textureRoofAnimationKey = "roof_effect" + ((int)(PieceTypeParam) - 1);
        if (mapManager.MapParams.IsPieceRoofScroll && mapManager.Map.MapTextureDic.ContainsKey (textureRoofAnimationKey)) {
          var rendererTemp = child.GetComponent<Renderer> ();
          MapUtil.SetTexture (rendererTemp, "_AnimationTex1", mapManager.Map.MapTextureDic [textureRoofAnimationKey].Texture);
          MapUtil.SetFloat (rendererTemp, "_ScrollX", mapManager.MapParams.PieceRoofScrollX);
          MapUtil.SetFloat (rendererTemp, "_ScrollY", mapManager.MapParams.PieceRoofScrollY);
          MapUtil.SetFloat (rendererTemp, "_Power", mapManager.MapParams.PieceRoofScrollPower);
          MapUtil.SetColor (rendererTemp, mapManager.MapParams.PieceRoofScrollColor);
        }
      }
      else {
        // Shadow strength grows with the face's Y rotation as (angle / 270)^2 rounded to one
        // decimal. 0° gives 0, 90° gives 0.1, 180° gives 0.4 and 270° gives 1.
        float shadowValue = (float)System.Math.Round (Mathf.Pow (child.localEulerAngles.y / 270.0f, 2.0f), 1, System.MidpointRounding.AwayFromZero);
        if (mapManager.Map.MapTextureDic.ContainsKey (textureKeyWall)) {
          int num = 0;
          // A face whose name matches no case keeps offset 0, which gives order -20 for any
          // obstacle type.
          switch (child.name) {
            case "Left":
              num = OBSTACLE_SORT_ORDER_WALL_LEFT;
              break;
            case "Right":
              num = OBSTACLE_SORT_ORDER_WALL_RIGHT;
              break;
            case "Up":
              num = OBSTACLE_SORT_ORDER_WALL_UP;
              break;
            case "Down":
              num = OBSTACLE_SORT_ORDER_WALL_DOWN;
              break;
            default:
              break;
          }
          SetSortingOrderObstacle (child.GetComponent<Renderer> (), OBSTACLE_SORT_ORDER_BASE, num, false);
          MapUtil.SetTexture (child.GetComponent<Renderer> (), "_MainTex", mapManager.Map.MapTextureDic [textureKeyWall].Texture);
          MapUtil.SetFloat (child.GetComponent<Renderer> (), "_Shadow", shadowValue);
        }
        else {
          Debug.Log ("Missing Texture " + Point.x + "_" + Point.y);
        }
      }
    }
    
    // When walls are not globally visible, the floor under the block is textured and sorted (-34
    // for Obstacle1). On an unrevealed tile the wall renderers are made fully transparent until
    // ShowObstacle brightens them, while a revealed tile hides its floor instead.
    if (!mapManager.MapParams.IsWallVisible) {
      if (mapManager.Map.MapTextureDic.ContainsKey (textureKeyFloor)) {
        var rendererTemp = MapFloor.GetComponent<Renderer> ();
        SetSortingOrderObstacle (rendererTemp, FLOOR_SORT_ORDER_BASE, FLOOR_SORT_ORDER_VISIBLE, false);
        MapUtil.SetTexture (rendererTemp, "_MainTex", mapManager.Map.MapTextureDic [textureKeyFloor].Texture);
      }
      else {
        Debug.Log ("Missing Texture " + Point.x + "_" + Point.y + " " + textureKeyFloor);
      }
      
      if (!IsVisible) {
        foreach (var renderChild in MapObstacle.GetComponentsInChildren<Renderer>() )
          MapUtil.SetColor (renderChild, new Color32 (255, 255, 255, 0));
      }
      else {
        MapFloor.gameObject.SetActive (false);
      }
    }
    else {
      // When walls are always visible the floor is deactivated.
      MapFloor.gameObject.SetActive (false);
    }
  }
  
  /* Wall Sprite Road Box ________________________________________*/
  protected void ApplyWallSpriteRoad() {
    var mapTextureKeyArray = mapManager.Map.MapTextureKeyArray;
    
    var textureKeyFloor = mapTextureKeyArray [0] + ((int)(PieceTypeParam) - 1);
    var textureKeyWall = mapTextureKeyArray [1] + ((int)(PieceTypeParam) - 1);
    var textureKeyRoof = mapTextureKeyArray [2] + ((int)(PieceTypeParam) - 1);
    
    // The obstacle gets a MapBillboard tied to the map camera's transform, and this style keeps
    // the floor active.
    var mapBillboard = MapObstacle.gameObject.AddComponent<MapBillboard> ();
    mapBillboard.Initialize (mapManager.MapCamera.transform);
    MapFloor.gameObject.SetActive (true);
    
    if (mapManager.Map.MapTextureDic.ContainsKey (textureKeyFloor)) {
      var rendererTemp = MapFloor.GetComponent<Renderer> ();
      SetSortingOrderObstacle (rendererTemp, FLOOR_SORT_ORDER_BASE, FLOOR_SORT_ORDER_VISIBLE, false);
      MapUtil.SetTexture (rendererTemp, "_MainTex", mapManager.Map.MapTextureDic [textureKeyFloor].Texture);
      // FloorAnimation is looked up under MapFloor here rather than under the piece, and it may be
      // absent. It reuses the roof scroll settings and the roof effect key.
      var transformTemp = MapFloor.FindChild ("FloorAnimation");
      if (transformTemp != null) {
        string textureRoofAnimationKey = "roof_effect" + ((int)(PieceTypeParam) - 1);
        if (mapManager.MapParams.IsPieceRoofScroll && mapManager.Map.MapTextureDic.ContainsKey (textureRoofAnimationKey)) {
          rendererTemp = transformTemp.GetComponent<Renderer> ();
          MapUtil.SetTexture (rendererTemp, "_AnimationTex1", mapManager.Map.MapTextureDic [textureRoofAnimationKey].Texture);
          MapUtil.SetFloat (rendererTemp, "_ScrollX", mapManager.MapParams.PieceRoofScrollX);
          MapUtil.SetFloat (rendererTemp, "_ScrollY", mapManager.MapParams.PieceRoofScrollY);
          MapUtil.SetFloat (rendererTemp, "_Power", mapManager.MapParams.PieceRoofScrollPower);
          MapUtil.SetColor (rendererTemp, mapManager.MapParams.PieceRoofScrollColor);
          
          SetSortingOrderFloor (rendererTemp, FLOOR_SORT_ORDER_BASE, FLOOR_SORT_ORDER_VISIBLE);
        }
      }
    }
    else {
      Debug.Log ("Missing Texture " + Point.x + "_" + Point.y + " " + textureKeyFloor);
    }

    for (int i = 0; i < MapObstacle.childCount; i++) {
      var child = MapObstacle.GetChild (i);
      if (child.name == "Wall") {
        if (mapManager.Map.MapTextureDic.ContainsKey (textureKeyWall)) {
          // IsChangeSortOrder replaces the fixed -18 order with the map-wide
          // SortOrderWallSpriteRoad value.
          if (!mapManager.MapParams.IsChangeSortOrder) {
            SetSortingOrderObstacle (child.GetComponent<Renderer> (), OBSTACLE_SORT_ORDER_BASE, OBSTACLE_SORT_ORDER_WALL, true);
          } else {
            var rendererSortingOrder = child.GetComponent<Renderer> ().GetComponent<RendererSortingOrder> ();
            rendererSortingOrder.SortingOrder = mapManager.MapParams.SortOrderWallSpriteRoad;
          }
          
          MapUtil.SetTexture (child.GetComponent<Renderer> (), "_MainTex", mapManager.Map.MapTextureDic [textureKeyWall].Texture);
        }
        else {
          Debug.Log ("Missing Texture " + Point.x + "_" + Point.y + " " + textureKeyWall);
        }
        
        // All three wall_sprite_pos variables must be present before the wall is moved; each value
        // is converted to double and then to float.
        if (MapUtil.CheckKey("wall_sprite_pos_x") && MapUtil.CheckKey("wall_sprite_pos_y") && MapUtil.CheckKey("wall_sprite_pos_z")) {
          var variableDic = mapManager.MapParams.VariableDic;
          child.localPosition = new Vector3 ((float)Convert.ToDouble(variableDic["wall_sprite_pos_x"]), (float)Convert.ToDouble(variableDic["wall_sprite_pos_y"]), (float)Convert.ToDouble(variableDic["wall_sprite_pos_z"]));
        }
      }
    }
    
    // Obstacle renderers are made transparent only when walls are not globally visible and the
    // tile is unrevealed.
    if (!mapManager.MapParams.IsWallVisible && !IsVisible) {
      foreach (var renderChild in MapObstacle.GetComponentsInChildren<Renderer>() )
        MapUtil.SetColor (renderChild, new Color32 (255, 255, 255, 0));
    }
  }
  
  /* Wall Sprite Box ________________________________________*/
  protected void ApplyWallSprite() {
    // Works like the sprite-road style, except that the floor is deactivated, no sorting orders
    // change, and only the Wall child's texture is set.
    var mapTextureKeyArray = mapManager.Map.MapTextureKeyArray;
    
    var textureKeyFloor = mapTextureKeyArray [0] + ((int)(PieceTypeParam) - 1);
    var textureKeyWall = mapTextureKeyArray [1] + ((int)(PieceTypeParam) - 1);
    var textureKeyRoof = mapTextureKeyArray [2] + ((int)(PieceTypeParam) - 1);
    
    var mapBillboard = MapObstacle.gameObject.AddComponent<MapBillboard> ();
    mapBillboard.Initialize (mapManager.MapCamera.transform);
    
    MapFloor.gameObject.SetActive (false);
    
    for (int i = 0; i < MapObstacle.childCount; i++) {
      var child = MapObstacle.GetChild (i);
      if (child.name == "Wall") {
        if (mapManager.Map.MapTextureDic.ContainsKey (textureKeyWall))
          MapUtil.SetTexture (child.GetComponent<Renderer> (), "_MainTex", mapManager.Map.MapTextureDic [textureKeyWall].Texture);
        else
          Debug.Log ("Missing Texture " + Point.x + "_" + Point.y + " " + textureKeyWall);
      }
    }
    
    if (!mapManager.MapParams.IsWallVisible && !IsVisible) {
      foreach (var renderChild in MapObstacle.GetComponentsInChildren<Renderer> ())
        MapUtil.SetColor (renderChild, new Color32 (255, 255, 255, 0));
    }
  }

  /* Map Indication ________________________________________*/
  public void SetMiniMap(MapObj<T>.MapObjectParams mapObjectParams, bool isDisableSearch = false) {
    // Tiles without a minimap floor, such as obstacles, log a warning and return. A Player leaves
    // the color unchanged. Ally, Enemy, Boss, Item and Popup recolor only when isDisableSearch is
    // false and the matching search flag is on; Boss shares the enemy color, and Popup is gated by
    // the item flag but uses the unsearched color.
    if (miniMapFloor == null) {
      Debug.LogWarning("miniMapFloor is Null");
      return;
    }

    switch (mapObjectParams)
    {
      case MapObj<T>.MapObjectParams.Player:
        break;
      case MapObj<T>.MapObjectParams.Ally:
        if (isDisableSearch || !mapManager.MapParams.IsSearchAlly)
          return;
        
        MapUtil.SetColor (miniMapFloor.GetComponent<Renderer> (), Map<T>.MINIMAP_ALLY_COLOR);
        break;
      case MapObj<T>.MapObjectParams.Enemy:
        if (isDisableSearch || !mapManager.MapParams.IsSearchEnemy)
          return;
        
        MapUtil.SetColor (miniMapFloor.GetComponent<Renderer> (), Map<T>.MINIMAP_ENEMY_COLOR);
        break;
      case MapObj<T>.MapObjectParams.Boss:
        if (isDisableSearch || !mapManager.MapParams.IsSearchBoss)
          return;
        
        MapUtil.SetColor (miniMapFloor.GetComponent<Renderer> (), Map<T>.MINIMAP_ENEMY_COLOR);
        break;
      case MapObj<T>.MapObjectParams.Item:
        if (isDisableSearch || !mapManager.MapParams.IsSearchItem)
          return;
        
        MapUtil.SetColor (miniMapFloor.GetComponent<Renderer> (), Map<T>.MINIMAP_CONTAINER_COLOR);
        break;
      case MapObj<T>.MapObjectParams.Popup:
        if (isDisableSearch || !mapManager.MapParams.IsSearchItem)
          return;
        
        MapUtil.SetColor (miniMapFloor.GetComponent<Renderer> (), Map<T>.MINIMAP_UNSEARCH_COLOR);
        break;
      case MapObj<T>.MapObjectParams.None:
        // None resets to the unsearched color no matter how the search flags are set.
        MapUtil.SetColor (miniMapFloor.GetComponent<Renderer> (), Map<T>.MINIMAP_UNSEARCH_COLOR);
        break;
      default:
        Debug.LogWarning("SetMiniMap mapObjectParams is invalid");
        break;
    }
  }
  
  /// <summary>
  /// The order is -(type - 3) * addNum - baseNum, and the renderer must carry a
  /// RendererSortingOrder component. Goal at the visible offset gets -294 - 40 = -334. Obstacle1
  /// gives factor -2, and Obstacle3 gives factor 0, which leaves it at -baseNum.
  /// </summary>
  protected void SetSortingOrderFloor(Renderer rendererTemp, int baseNum, int addNum) 
  {
    var rendererSortingOrder = rendererTemp.GetComponent<RendererSortingOrder>();
    int numAddColumn = ((int)(PieceTypeParam) - 4 + 1) * addNum;
    rendererSortingOrder.SortingOrder = -1 * numAddColumn - baseNum;
  }
  
  /// <summary>
  /// With ignorePieceType the factor is fixed at -2, the same as Obstacle1, so every obstacle type
  /// gets the same order. Otherwise the result matches SetSortingOrderFloor.
  /// </summary>
  protected void SetSortingOrderObstacle(Renderer rendererTemp, int baseNum, int addNum, bool ignorePieceType = false) 
  {
    var rendererSortingOrder = rendererTemp.GetComponent<RendererSortingOrder>();
    int numAddColumn = 0;
    
    if (ignorePieceType)
      numAddColumn = -2 * addNum;
    else
      numAddColumn = ((int)(PieceTypeParam) - 4 + 1) * addNum;
    
    rendererSortingOrder.SortingOrder = -1 * numAddColumn - baseNum;
  }

  /// <summary>
  /// Only Start changes color; other types leave the minimap as it is.
  /// </summary>
  public void SetMiniMap(PieceType pieceType) {
    switch (pieceType)
    {
      case PieceType.Start:
        MapUtil.SetColor (miniMapFloor.GetComponent<Renderer>(), Map<T>.MINIMAP_START_COLOR);
        break;
    }
  }
  
  /* Move Loop ________________________________________*/
  public virtual void Show() {
    // Returns at once for a revealed tile, and marks the tile revealed before starting coroutines,
    // so repeated calls do not start a second fade.
    if (IsVisible)
      return;

    IsVisible = true;
    switch (PieceTypeParam) {
      case PieceType.Road1:
      case PieceType.Road2:
      case PieceType.Road3:
      case PieceType.Road4:
      case PieceType.Road5:
      case PieceType.Road6:
      case PieceType.Start:
        if (MapFloor == null)
          MapFloor = transform.FindChild("Floor");
        
        StartCoroutine(ShowFloor(MapFloor.GetComponent<Renderer>()));
        break;
      case PieceType.Goal:
        if (MapFloor == null)
          MapFloor = transform.FindChild("Floor");
        
        // A goal disguised by ApplyMapTexture gets FloorAdditive back along with both goal
        // textures, unless IsGoalVisible or IsGoalHide is set; with IsGoalHide the disguise stays.
        if (!mapManager.MapParams.IsGoalVisible && !mapManager.MapParams.IsGoalHide) {
          var transformTemp = transform.FindChild("FloorAdditive");
          transformTemp.gameObject.SetActive(true);
          MapUtil.SetTexture (MapFloor.GetComponent<Renderer> (), "_MainTex", (Texture2D)Resources.Load (GOAL1_TEX_PATH));
          MapUtil.SetTexture (transform.FindChild ("FloorAdditive").GetComponent<Renderer>(), "_MainTex", (Texture2D)Resources.Load (GOAL2_TEX_PATH));
        }
        StartCoroutine(ShowFloor(MapFloor.GetComponent<Renderer>()));
        break;
      case PieceType.Obstacle1:
      case PieceType.Obstacle2:
      case PieceType.Obstacle3:
        if (MapFloor == null)
          MapFloor = transform.FindChild("Floor");
        
        // An obstacle with no Floor child is not faded, even though IsVisible is already true.
        if (MapFloor == null)
          return;
        
        // Walls are faded only when they are not globally visible, because only then can the wall
        // builders have made them transparent.
        if (!mapManager.MapParams.IsWallVisible) {
          StartCoroutine(ShowFloor(MapFloor.GetComponent<Renderer>()));
          StartCoroutine(ShowObstacle());
        }
        else {
          StartCoroutine(ShowFloor(MapFloor.GetComponent<Renderer>()));
        }
          break;
    }
  }
  
  /// <summary>
  /// The step is taken from the first frame's deltaTime and never recomputed. Brightness starts one
  /// step above Map&lt;T&gt;.UNSEARCH_PIECE_COLOR and rises by one step per frame until it reaches
  /// 1; with a step of 2 * 1/60 ≈ 0.033, a gap of 0.5 takes about 15 frames.
  /// </summary>
  protected IEnumerator ShowFloor(Renderer rendererTemp)
  {
    float ratio = Time.deltaTime * FLOOR_SHOW_SPEED;
    float sumRatio = Map<T>.UNSEARCH_PIECE_COLOR + ratio;
    while (sumRatio < 1.0f)
    {
      MapUtil.SetColor (rendererTemp, new Color(sumRatio, sumRatio, sumRatio, 1.0f));
      sumRatio += ratio;
      yield return 0;
    }
    
    // The loop exits before brightness reaches 1, so this final set makes the floor fully white.
    MapUtil.SetColor (rendererTemp, new Color(1.0f, 1.0f, 1.0f, 1.0f));
    
    // Only tiles that got a road floor key move up to the visible sorting layer; for Road1 that
    // takes -44 to -43.
    if (textureFloorKey == null || textureFloorKey.Equals(string.Empty))
      yield break;
    
    SetSortingOrderFloor(rendererTemp, FLOOR_SORT_ORDER_BASE, FLOOR_SORT_ORDER_VISIBLE);
  }
  
  protected IEnumerator ShowObstacle()
  {
    // The step grows once per renderer, and one renderer is updated per frame, so renderers light
    // up in turn at rising brightness. The outer check runs only after a full pass, so a pass can
    // push the value past 1.
    Renderer[] rendererTemp = MapObstacle.GetComponentsInChildren<Renderer> ();
    var count = rendererTemp.Length;
    float ratio = Time.deltaTime * FLOOR_SHOW_SPEED;
    float sumRatio = Map<T>.UNSEARCH_PIECE_COLOR + ratio;
    while (sumRatio < 1.0f)
    {
      int i = 0;
      while (i < count) {
        MapUtil.SetColor (rendererTemp[i], new Color(sumRatio, sumRatio, sumRatio, 1.0f));
        sumRatio += ratio;
        yield return 0;
        i++;
      }
    }
    
    { int i = 0;
    // Every renderer ends fully white and opaque, which also undoes the zero alpha set by the wall
    // builders.
    while (i < count) {
      MapUtil.SetColor (rendererTemp[i], new Color(1.0f, 1.0f, 1.0f, 1.0f));
      if (textureFloorKey != null && !textureFloorKey.Equals(string.Empty))
        SetSortingOrderFloor(rendererTemp[i], FLOOR_SORT_ORDER_BASE, FLOOR_SORT_ORDER_VISIBLE);
      i++;
    }
    }
  }

  /* A* Path Finding Data ________________________________________*/
  public class AstarParams {
    public enum AstarStatus {
      None,
      Open,
      Closed
    }
    
    public AstarStatus Status = AstarStatus.None;
    public int RealCost = 0;
    public int HeuristicCost = 0;
    public int Score = 0;
    public MapPiece<T> Parent = null;
    
    public AstarParams(){
      Status = AstarStatus.None;
      RealCost = 0;
      HeuristicCost = 0;
      Score =0;
      Parent = null;
    }
    
    /// <summary>
    /// Clears the same fields the constructor sets, so a reset instance matches a fresh one: status
    /// None, zero costs and no Parent.
    /// </summary>
    public void Reset() {
      Status = AstarStatus.None;
      RealCost = 0;
      HeuristicCost = 0;
      Score = 0;
      Parent = null;
    }
  }

  /* Pieces Classify ________________________________________*/
  public enum PieceType {
    /// <summary>
    /// The numeric values matter: the texture code subtracts 1 from obstacles and 4 from roads to
    /// get indices that start at 0, and the sorting code uses value - 3.
    /// </summary>
    None = 0,
    
    Obstacle1,  // Wall && Floor
    Obstacle2,
    Obstacle3,
    
    Road1,    // Floor
    Road2,
    Road3,
    Road4,
    Road5,
    Road6,
    /// <summary>
    /// Road7 has no case in Initialize, GetPieceTypeGroup or Show, so it never gets a group or a
    /// floor lookup.
    /// </summary>
    Road7,
    
    /// <summary>
    /// Start and Goal lie far from the road range, which gives them large sorting factors of 97 and
    /// 98.
    /// </summary>
    Start = 100,
    Goal = 101,
  }
  
  /// <summary>
  /// Undefined (0) is the field's default and is never assigned by GetPieceTypeGroup, and
  /// GetPieceTypeGroup never produces None either.
  /// </summary>
  public enum PieceTypeGroup {
    Undefined = 0,
    None = 1,
    Obstacle,
    Road,
    Start,
    Goal,
  }
  
  public enum PieceTypeAstar {
    None = 0,
    Road = 1,
    Obstacle = 2
  }
}
