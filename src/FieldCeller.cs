using System.Collections.Generic;
using UnityEngine;

public class FieldCeller : MonoBehaviour
{
    public GameObject Cell, Block, Drop, Gem, Cloud, Ice,
    Player, ThunderCloud, Star, LeftToRightPipe, TopToBottomPipe, RightToLeftPipe,
    BottomToTopPipe, HorizontalPipe, VerticalPipe, FourSidedPipe, DroppingBomb,
    EatableBomb, PlantedEatableBomb, DistanceBomb, Enemy, Door, Terminal;
    Transform Borders, CellsHolder, Drops, Gems, Clouds, IceBlocks, Blocks, ThunderClouds, Stars,
    LeftToRightPipes, TopToBottomPipes, RightToLeftPipes, BottomToTopPipes, HorizontalPipes, VerticalPipes,
    FourSidedPipes, DroppingBombs, EatableBombs, PlantedEatableBombs, DistanceBombs, Terminals, Enemies, Doors;
    public static FieldCeller fieldInstance = null;
    public int levelNumber;
    public LevelCoords levelScript;
    public GamePlayVariables gameplayVars;
    float step;
    Vector2 from, to;
    GameObject objectInstance;

    void Awake()
    {
        Singleton();
        
        
    }
    public void LoadEmptyScene(){

            string scenename = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            string secondScene;
            if (scenename.EndsWith("1")){
                secondScene ="PlayScene2";
            }
            else{
                secondScene = "PlayScene1";
            }
            UnityEngine.SceneManagement.SceneManager.LoadScene(secondScene);
    }
    void Singleton(){
        Debug.Log("Field Celler Awaken");
        //singleton pattern
        if (fieldInstance == null)
        {
            fieldInstance = this;
        }
        else if (fieldInstance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
        
    }

    //a method to create each level component (all the logic of the method was transfered to "Setup" method) 
    public void Setup(){
        InitFields();
        SetupCells();
        NeighbourCells(); 
        SpawnObjects();
        PlayerSetup();
        DoorSetup();
        GetRelativeObjects();
        GetObjNeighbours();
        CheckThunder();
        PipesDestinations();
        MoveDropsChecker();
        EnemiesStart();
        gameplayVars.playerMoveFinished = true;
        gameplayVars.StartCounting();
    }
    //a method to ingit all fields
    void InitFields(){
        step = GameManager.instance.PIXELS_PER_SIDE;
        from = levelScript.START_FROM_VECTOR;
        to = levelScript.END_AT_VECTOR;
        CellsHolder = new GameObject("Cells").transform;
        //creating folder for spawned borders
        Borders = new GameObject("Borders").transform;
        //creating folder for spawned blocks
        Blocks = new GameObject("Blocks").transform;
        //creating folder for spawned drops
        Drops = new GameObject("Drops").transform;
        //creating folder for spawned gems
        Gems = new GameObject("Gems").transform;
        //creating folder for spawned ice blocks
        IceBlocks = new GameObject("IceBlocks").transform;
        //creating folder for spawned clouds
        Clouds = new GameObject("Clouds").transform;
        //creating folder for spawned thunder clouds
        ThunderClouds = new GameObject("ThunderClouds").transform;
        //creating folder for spawned stars
        Stars = new GameObject("Stars").transform;
        //creating folder for spawned pipes of each type
        LeftToRightPipes = new GameObject("LeftToRightPipes").transform;
        TopToBottomPipes = new GameObject("TopToBottomPipes").transform;
        RightToLeftPipes = new GameObject("RightToLeftPipes").transform;
        BottomToTopPipes = new GameObject("BottomToTopPipes").transform;
        HorizontalPipes = new GameObject("HorizontalPipes").transform;
        VerticalPipes = new GameObject("VerticalPipes").transform;
        FourSidedPipes = new GameObject("FourSidedPipes").transform;
        //creating folder for spawned dropping bombs
        DroppingBombs = new GameObject("DroppingBombs").transform;
        //creating folder for spawned eatable bombs
        EatableBombs = new GameObject("EatableBombs").transform;
        //creating folder for spawned planted eatable bombs
        PlantedEatableBombs = new GameObject("PlantedEatableBombs").transform;
        //creating folder for spawned distance bombs
        DistanceBombs = new GameObject("DistanceBombs").transform;
        //creating folder for spawned terminals
        Terminals = new GameObject("Terminal").transform;
        //creating folder for spawned enemies
        Enemies = new GameObject("Enemies").transform;
        //creating folder for door
         Doors = new GameObject("Doors").transform;
    }
    //creating all game cells
    void SetupCells(){   
        Vector2 _from = new Vector2(from.x - 1, from.y - 1);
        Vector2 _to = new Vector2(to.x + 1, to.y + 1);
        for (float i = _from.x; i <= _to.x; i += step)
        {
            
            for (float k = _from.y; k <= _to.y; k += step)
            {
                //creating borders
                if (i == _from.x || i == _to.x ||
                    k == _from.y || k == _to.y)
                {
                    objectInstance = Instantiate(Block,
                    new Vector2(i, k),
                    Quaternion.identity);
                    objectInstance.transform.SetParent(Borders);
                    objectInstance.name = "Border (" + i + ";" + k + ")";
                    //Добавляем Блоки в общий больш массив
                    gameplayVars.allDict.Add(new Vector2(i, k), objectInstance);
                }

                objectInstance = Instantiate(Cell,
                    new Vector2(i, k),
                    Quaternion.identity);
                objectInstance.transform.SetParent(CellsHolder);
                objectInstance.name = "Cell (" + i + ";" + k + ")";
                gameplayVars.cellsDict.Add(new Vector2(i, k), objectInstance);
            }

        }
        Debug.Log("Spawned borders and cells");

    }
    //a method in which every cell call cell's method to get its´ neighbours
    void NeighbourCells()
    {
        foreach (Vector2 coord in gameplayVars.cellsDict.Keys)
        {
            gameplayVars.cellsDict[coord].GetComponent<Cell>().GetNeighCells();
        }
        Debug.Log("Cells got its' neighbour cells");
    }
    //a method to spawn game objects
    void Spawn(List<Vector2> coordsList, GameObject spawningObject, Transform parentGroup,
     string name, Dictionary<Vector2, GameObject> dictionaryGroup)
    {
        foreach (Vector2 item in coordsList)
        {
            objectInstance = Instantiate(spawningObject,
            item,
            Quaternion.identity);
            objectInstance.transform.SetParent(parentGroup);
            objectInstance.name = name + " (" + item.x + ";" + item.y + ")";
            //если группа не задает собственный словарь, то добавляем в основной
            if (dictionaryGroup != null)
            {
                dictionaryGroup.Add(item, objectInstance);
            }
            gameplayVars.allDict.Add(item, objectInstance);
        }
        Debug.Log("Finished spawning " + coordsList.Count + " " + name + "s");
    }
    //a method to spawn game objects with skin (redefinig common method)
    void Spawn(List<Vector2> coordsList, GameObject spawningObject, Transform parentGroup,
     string name, Dictionary<Vector2, GameObject> dictionaryGroup, int[] skincodes)
    {
        foreach (Vector2 item in coordsList)
        {
            Dictionary<int, GameObject> dict = new Dictionary<int, GameObject>();
            Dictionary<int, int> intDict = new Dictionary<int, int>();
            dict.Add(0, spawningObject);
            intDict.Add(0, 0);
            for (int i = 0; i < skincodes.Length; i++)
            {
                if (PlayerData.instance.skinsAvialibleList.Contains(skincodes[i]))
                {
                    dict.Add(skincodes[i], SkinsController.instance.AnimatorsDict[skincodes[i]]);
                    intDict.Add(intDict.Count, skincodes[i]);
                }
            }
            int randomKeyInDict = Random.Range(0, dict.Count);
            int randomKeyInGOList = intDict[randomKeyInDict];

            objectInstance = Instantiate(dict[randomKeyInGOList],
            item,
            Quaternion.identity);
            objectInstance.transform.SetParent(parentGroup);
            objectInstance.name = name + " (" + item.x + ";" + item.y + ")";
            //если группа не задает собственный словарь, то добавляем в основной
            if (dictionaryGroup != null)
            {
                dictionaryGroup.Add(item, objectInstance);
            }
            gameplayVars.allDict.Add(item, objectInstance);
        }
        Debug.Log("Finished spawning " + coordsList.Count + " " + name + "s");
    }
    //a method in which spawn method call for each object type
    void SpawnObjects()
    {
        Spawn(levelScript.blockCoordList, Block, Blocks, "Block", null);
        Spawn(levelScript.dropCoordList, Drop, Drops, "Drop", gameplayVars.dropDict);
        Spawn(levelScript.gemCoordList, Gem, Gems, "Gem", gameplayVars.dropDict);
        Spawn(levelScript.cloudCoordList, Cloud, Clouds, "Cloud", null);
        Spawn(levelScript.thunderCloudCoordList, ThunderCloud, ThunderClouds, "Thunder Cloud", gameplayVars.thunderCloudsDict);
        int[] iceCodes = { 2, 3, 4 };
        Spawn(levelScript.iceCoordList, Ice, IceBlocks, "Ice Block", null, iceCodes);
        Spawn(levelScript.starsCoordList, Star, Stars, "Star", null);
        Spawn(levelScript.leftToRightPipeCoordList, LeftToRightPipe, LeftToRightPipes, "Left to Right Pipe", gameplayVars.pipesDict);
        Spawn(levelScript.topToBottomPipeCoordList, TopToBottomPipe, TopToBottomPipes, "Top to Bottom Pipe", gameplayVars.pipesDict);
        Spawn(levelScript.rightToLeftPipeCoordList, RightToLeftPipe, RightToLeftPipes, "Right to Left Pipe", gameplayVars.pipesDict);
        Spawn(levelScript.bottomToTopPipeCoordList, BottomToTopPipe, BottomToTopPipes, "Bottom to Top Pipe", gameplayVars.pipesDict);
        Spawn(levelScript.horizontalPipeCoordList, HorizontalPipe, HorizontalPipes, "Horizontal Pipe", gameplayVars.pipesDict);
        Spawn(levelScript.verticalPipeCoordList, VerticalPipe, VerticalPipes, "Vertical Pipe", gameplayVars.pipesDict);
        Spawn(levelScript.fourSidedPipeCoordList, FourSidedPipe, FourSidedPipes, "Four sided Pipe", gameplayVars.pipesDict);
        Spawn(levelScript.droppingBombCoordList, DroppingBomb, DroppingBombs, "Dropping Bomb", gameplayVars.dropDict);
        Spawn(levelScript.eatableBombCoordList, EatableBomb, EatableBombs, "Eatable Bomb", null);
        Spawn(levelScript.distanceBombCoordList, DistanceBomb, DistanceBombs, "Distance Bomb", gameplayVars.distanceBombDict);
        Spawn(levelScript.terminalCoordList, Terminal, Terminals, "Terminal", null);
        int[] enemyCodes = { 1 };
        Spawn(levelScript.enemiesCoordList, Enemy, Enemies, "Enemy", gameplayVars.enemiesDict, enemyCodes);
    }
    //a method to spawn a player
    public void PlayerSetup()
    {
        objectInstance = Instantiate(Player,
            levelScript.playerPos,
            Quaternion.identity);
        objectInstance.name = "Player";
        //добавляем игрока в общий большой словарь
        gameplayVars.allDict.Add(levelScript.playerPos, objectInstance);
        Debug.Log("Player spawned");
        //добавили в геймменеджер цельный объект для игрока
        GameManager.instance.Player = objectInstance;
    }
    //a method to spawn a door
    public void DoorSetup()
    {
        objectInstance = Instantiate(Door,
            levelScript.doorPos,
            Quaternion.identity);
        objectInstance.name = "Door";
        objectInstance.transform.SetParent(Doors);
        //добавляем дверь в общий большой словарь
        gameplayVars.allDict.Add(levelScript.doorPos, objectInstance);
        Debug.Log("Door spawned");
        //добавили в геймменеджер цельный объект для двери
        GameManager.instance.Door = objectInstance;
    }
    //a method in which every cell call cell's method to get its' relative object
    void GetRelativeObjects()
    {
        foreach (Vector2 coord in gameplayVars.cellsDict.Keys)
        {
            gameplayVars.cellsDict[coord]
            .GetComponent<Cell>().GetRelativeObject();
        }
        Debug.Log("Cells got its' relative objects");
    }
    //a method in which each cell call others methods to get its´ neighbours and objects
    void GetObjNeighbours()
    {
        foreach (GameObject cell in gameplayVars.cellsDict.Values)
        {
            cell.GetComponent<Cell>().GetNeighObjects();
        }
        Debug.Log("Got real neighbours for each cell");
    }
    //a method to check thunderations
    public void CheckThunder()
    {
        //для каждого обьекта класса "ГРОЗОВОЕ ОБЛАКО" из глобального Словаря "обьектов - грозовых облаков"
        foreach (GameObject item in gameplayVars.thunderCloudsDict.Values)
        {
            //вызываем для него метод, определяющий по ключу необходимость его перемещения
            item.GetComponent<ThunderCloud>().CheckThunder();
        }
    }
    //a method to get possible pipe destinations
    public void PipesDestinations()
    {
        //для каждого обьекта класса "ТРУБА" из глобального Словаря "обьектов - труб"
        foreach (GameObject item in gameplayVars.pipesDict.Values)
        {
            //вызываем для него метод, определяющий по ключу необходимость его перемещения
            item.GetComponent<Pipe>().GetDestinations();
        }
    }
    //a method to start moving all enemies
    public void EnemiesStart()
    {
        foreach (GameObject item in gameplayVars.enemiesDict.Values)
        {
            item.GetComponent<EnemyMovement>().Init();
        }
    }
    //a method to check which drop or droppping bomb to start move first
    public void MoveDropsChecker()
    {
        //создаем список векторов по ключам глобального словаря с дропами
        List<Vector2> coordsList = new List<Vector2>(gameplayVars.dropDict.Keys);
        //сортируем этот список слева на право и снизу в верх
        coordsList.Sort(new Vector2ComparerLRBT());
        //каждый элемент в списке начинаем проверку по очереди с нижнего слева
        foreach (Vector2 item in coordsList)
        {
            if (gameplayVars.dropDict[item].GetComponent<DropMovement>())
            {
                gameplayVars.dropDict[item].GetComponent<DropMovement>().CheckBot();
            }
            else
            {
                gameplayVars.dropDict[item].GetComponent<DroppingBomb>().CheckBot();
            }


        }
        //разворачиваем список так, сейчас он начинется с верхнего справа (с которого выгоднее всего начать проверку по бокам)
        coordsList.Reverse();
        //каждый элемент в списке начинаем проверку по очереди с верхнего справа
        foreach (Vector2 item in coordsList)
        {
            if (gameplayVars.dropDict[item].GetComponent<DropMovement>())
            {
                gameplayVars.dropDict[item].GetComponent<DropMovement>().CheckSides();
            }
            else
            {
                gameplayVars.dropDict[item].GetComponent<DroppingBomb>().CheckBot();
            }

        }
    }
}
