/*
 * Represents one square of the field and caches what surrounds it. GetNeighCells collects the
 * adjacent cells from the shared cellsDict by world position. GetRelativeObject attaches the
 * object lying on the cell, and GetNeighObjects records the object on each neighbour. When an
 * object enters or leaves, RefreshForNeighbours or DisappearFromNeighs updates the neighbours'
 * object maps, and DefineNeighboursNames rebuilds the eight direction fields from them.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 *          СКРИПТ ДВИГАТЕЛЬ ПОЛЯ                 
 */
public class Cell : MonoBehaviour
{
  [Header("Additions")]
  public GameObject highlightning;

  private BoxCollider2D boxCollider;
  [Header("Location")]
  public Vector2 pos;              // координаты клетки

  /// <summary>
  /// Distance between cell centres, taken from PIXELS_PER_SIDE in Awake.
  /// </summary>
  private float step; //шаг клеток

  private Vector2 from;            //мировые координаты стартовой позиции

  private Vector2 to;              //мировые координаты конечной позиции

  [Header("State")]
  public GameObject isTakenBy=null;     //Объект, который сейчас стоит или едет в эту клетку

  public bool isEmpty = true;           //Свободна ли клетка. по умолчанию(при загрузке сцены) - свободна
  public GameObject reservedBy=null;    //В будущем объект, уже занявший данную клетку. изначально -  null
  [Header("Reservation")]
  public bool reserved;
  [Header("All elements")]
  public List<GameObject> cellNeighbourList;           //Список соседей
  public Dictionary<Vector2, GameObject> cellNeighDict = new Dictionary<Vector2, GameObject>(); //Словарь координат клетки-соседа и самой клетки-соседа

  public Dictionary<GameObject, GameObject> neighObjDict = new Dictionary<GameObject, GameObject>(); //Словарь клетки-соседа и занимающего клетку-соседа объекта
  [Header("Direct neighbours")]
  public GameObject TopLeftNeighbour;

  public GameObject TopCenterNeighbour;
  public GameObject TopRightNeighbour;
  public GameObject LeftNeighbour;
  public GameObject RightNeighbour;
  public GameObject BottomLeftNeighbour;
  public GameObject BottomCenterNeighbour;
  public GameObject BottomRightNeighbour;

  private void Awake()
  {
    boxCollider = GetComponent<BoxCollider2D>();
    pos = transform.position;
    // Awake reads GameManager and the field's level script, so both must exist before any cell
    // wakes.
    step = GameManager.instance.PIXELS_PER_SIDE;
    from = FieldCeller.fieldInstance.levelScript.START_FROM_VECTOR;
    to = FieldCeller.fieldInstance.levelScript.END_AT_VECTOR;
  }

  public void GetNeighCells()
  { //Получение соседей
    // Scans the 3x3 block centred on this cell, skipping the cell itself and positions more than
    // one unit outside the field's start and end vectors; with step 1 at (0,0), it tries the eight
    // positions from (-1,-1) to (1,1).
    for (float i = pos.x - step; i <= pos.x + step; i += step)
    {     //Проходимся по сcоседям этой клетки
      for (float j = pos.y - step; j <= pos.y + step; j += step)
      {
        if (i < from.x - 1 || i > to.x + 1 || j < from.y - 1 || j > to.y + 1)
        {
          continue;
        }
        if (i == pos.x && j == pos.y) { continue; }
        GetNeighbouringCell(i, j);          //находим клетку-соседа по координатам
      }
    }
  }

  private void GetNeighbouringCell(float x, float y)
  {
    // The lookup throws if a position has no entry in cellsDict. The list check stops a neighbour
    // from being added twice, which would make the dictionary Add throw.
    if (!cellNeighbourList.Contains(FieldCeller.fieldInstance.gameplayVars.cellsDict[new Vector2(x, y)]))
    {  //Если в списке соседей этой клетки нет найденной выше ячейки
      cellNeighDict.Add(new Vector2(x, y), FieldCeller.fieldInstance.gameplayVars.cellsDict[new Vector2(x, y)]);
      cellNeighbourList.Add(FieldCeller.fieldInstance.gameplayVars.cellsDict[new Vector2(x, y)]);
    }
  }

  public GameObject GetCellAt(float x, float y)
  {
    // An unknown position throws before this test; the else branch handles only a key whose cell
    // is null or destroyed.
    if (cellNeighDict[new Vector2(x, y)])
    {    //если данный вектор ссылается на существуюющую в этот момент ячейку
      return cellNeighDict[new Vector2(x, y)];
    }
    else
    {
      Debug.Log("CRITICAL ERROR AT GetCellAt(" + x + "," + y + ") of " + name);
      return null;
    }
  }

  public void DefineNeighboursNames()
  {
    TopLeftNeighbour = DefineNeighbourName(-1f, 1f);
    TopCenterNeighbour = DefineNeighbourName(0f, 1f);
    TopRightNeighbour = DefineNeighbourName(1f, 1f);

    LeftNeighbour = DefineNeighbourName(-1f, 0f);
    RightNeighbour = DefineNeighbourName(1f, 0f);

    BottomLeftNeighbour = DefineNeighbourName(-1f, -1f);
    BottomCenterNeighbour = DefineNeighbourName(0f, -1f);
    BottomRightNeighbour = DefineNeighbourName(1f, -1f);
  }

  /// <summary>
  /// Offsets are in cells and are scaled by step. With step 1 at (2,3), the offset (-1,1) returns
  /// the object recorded for the cell at (1,4). It returns null if there is no such cell or no
  /// entry for it.
  /// </summary>
  public GameObject DefineNeighbourName(float x, float y)
  {
    GameObject result = null;
    if (cellNeighDict.ContainsKey(new Vector2(pos.x + (step * x), pos.y + (step * y))) && neighObjDict.ContainsKey(cellNeighDict[new Vector2(pos.x + (step * x), pos.y + (step * y))]))
    {
      result = neighObjDict[cellNeighDict[new Vector2(pos.x + (step * x), pos.y + (step * y))]];
    }
    return result;
  }

  public void GetRelativeObject()
  {
    Vector2 nearestPoint = pos + new Vector2(0.01f, 0.01f);
    // This cell's own collider is switched off so the line hits the object lying on the cell
    // rather than the cell.
    boxCollider.enabled = false;//try to not to raycast this object
    RaycastHit2D nearestCollider = Physics2D.Linecast(pos, nearestPoint);
    Debug.DrawLine(pos, nearestPoint, Color.red, 1f);
    boxCollider.enabled = true;
    if (nearestCollider)
    {
      AttachObject(nearestCollider.collider.gameObject);
    }
  }

  public void AttachObject(GameObject gameObj)
  {
    isTakenBy = gameObj;
    isEmpty = false;
    // Links both sides: the cell records the object, and the object's BaseObject records this cell
    // as its parent.
    isTakenBy.GetComponent<BaseObject>().parentCell = gameObject;
    isTakenBy.GetComponent<BaseObject>().pCClass = this;
  }

  public void GetNeighObjects()
  { //Метод для получения соседних объектов
    foreach (GameObject cell in cellNeighbourList)
    {                                  //Получаем соседа через словарь известных соседних ячеек
      GetNeighObject(cell);           //Получаем объект, принадлежащий соседней клетке
    }
  }

  public void GetNeighObject(GameObject cell)
  {
    // Removing first turns the Add into a replace, since Dictionary.Add throws on an existing key;
    // the value is null for an empty neighbour.
    RemoveNeighbour(cell);
    neighObjDict.Add(cell, cell.GetComponent<Cell>().isTakenBy);     //Данный объект добавляем в словарь (если такьое уже имеется, то заменяем на новый объект)
    DefineNeighboursNames();
  }

  /// <summary>
  /// Pushes this cell's current occupant into every neighbour's map.
  /// </summary>
  public void RefreshForNeighbours()
  {                   //Метод освежает информацию в ячейках, чьи соседи изменились (определяет новых соседей)
    foreach (GameObject neigh in cellNeighbourList)
    {
      neigh.GetComponent<Cell>().GetNeighObject(gameObject);//Получим объект, находящийся в этой ячейке
    }
  }

  public void RemoveNeighbour(GameObject cell)
  {
    if (neighObjDict.ContainsKey(cell))
    {                               //Если в списке соседей обнаружен объект, закрепленный за данной ячейкой
      neighObjDict.Remove(cell);            //то удаляем его, находя информацию о нем по ключу ячейки
      DefineNeighboursNames();
    }
  }

  public void DisappearFromNeighs()
  {
    foreach (GameObject neigh in cellNeighbourList)
    {
      // Afterwards, neighbours report null in this direction until refreshed.
      neigh.GetComponent<Cell>().RemoveNeighbour(gameObject);
    }
  }

  public void FreeCell()
  {
    reserved = false;
    reservedBy = null;
    isTakenBy = null;
    isEmpty = true;
  }

  /// <summary>
  /// Reserving marks the cell non-empty but leaves isTakenBy unchanged.
  /// </summary>
  public void ReserveCell(GameObject obj)
  {
    reserved = true;
    reservedBy = obj;
    isEmpty = false;
  }

  public bool CheckReservation(GameObject obj)
  {
    if (obj == reservedBy)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Collects, keyed by cell position, the neighbouring objects that have DropMovement or
  /// DroppingBomb, skipping empty entries.
  /// </summary>
  public void CheckingDropableObjects(out Dictionary<Vector2, GameObject> comparableObjects)
  {
    comparableObjects = new Dictionary<Vector2, GameObject>();
    foreach (GameObject key in neighObjDict.Keys)
    {
      if (neighObjDict[key])
      {
        if (neighObjDict[key].GetComponent<DropMovement>() || neighObjDict[key].GetComponent<DroppingBomb>())
        {
          comparableObjects.Add(key.GetComponent<Cell>().pos, neighObjDict[key]);
        }
      }
    }
    return;
  }

  public void Highlight(bool tf)
  {
    if (tf)
    {
      highlightning.SetActive(true);
    }
    else
    {
      highlightning.SetActive(false);
    }
  }
}
