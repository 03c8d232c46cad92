using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    [Range(1,5)]
    public int speed = 4;
    public float TRANSACTION_SPEED;
    public float MOVE_TIME;
    public float MINI_MOVE_DELAY = 0.01f;
    public float PIXELS_PER_SIDE = 100f;
    public bool paused; 
    public bool hardDrops;
    public bool diagonalMovement;
    public MobileControlType mobileControl = MobileControlType.Joystick;
    FieldCeller fieldScript;
    
    public static GameManager instance = null;
    
    public Dictionary<int, LevelButton> levels = new Dictionary<int, LevelButton>();
    [HideInInspector]
    public GameObject Player, Door;
    public Vector2ComparerLRBT comparer = new Vector2ComparerLRBT();
    void Singleton(){
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }
    //a method to awake (make it´s singleton)
    void Awake()
    {

        Singleton();
        PIXELS_PER_SIDE /= 100;
        

    }
    //a method to start moving speed
    public void SetSpeed(int speed){
        Debug.Log("Speed Set to " + speed);
        this.speed = speed;
        PlayerData.instance.GMSpeed = speed;
        TRANSACTION_SPEED = (PIXELS_PER_SIDE/256)*Mathf.Pow(2,speed);
        // mini stepped movement duration for one sided moving game objects
        MOVE_TIME = (PIXELS_PER_SIDE/TRANSACTION_SPEED)*0.02f;
    }
    //a method to pause from other classes
    public void Pause(bool tf){
        if(tf){
            paused = true;
        }
        else{
            paused = false;

        }
    }
    // a method to create and return combined unique key-value pairs of lists of old and new Cell scripts
    public void CombinePcAndDcList(Cell oldPCClass, Cell newPCClass,out Dictionary<Vector2, GameObject> unitedDict){
        Dictionary<Vector2, GameObject> oldPCDict;
        Dictionary<Vector2, GameObject> newPCDict = new Dictionary<Vector2, GameObject>();
        oldPCClass.CheckingDropableObjects(out oldPCDict);
        if (newPCClass)
        {
            newPCClass.CheckingDropableObjects(out newPCDict);
        }
        unitedDict = newPCDict.Union(oldPCDict).ToDictionary(k => k.Key, v => v.Value);

    }
    //a method to check whether the drops was changed
    public void CheckDropsMovement(Cell oldPCClass, Cell newPCClass){
        Dictionary<Vector2, GameObject> unitedDict;
        CombinePcAndDcList(oldPCClass, newPCClass, out unitedDict);
        // создаем список векторов по ключам объединенного словаря с объектами и сортируем его слева на право и снизу в верх
        List<Vector2> coordsList = unitedDict.Keys.ToList();
        coordsList.Sort(new Vector2ComparerLRBT());
        // каждый элемент в списке начинаем проверку по очереди с нижнего левого - чтобы начать проверку было необходимо соответствующее условие в классах (проверка дроп)
        foreach (Vector2 item in coordsList)
        {
            unitedDict[item].GetComponent<DropMovement>().CheckBot();
        }
        //разворачиваем список так, сейчас он начинется с верхнего справа и начинаем проверку боковых  срабатываний
        coordsList.Reverse();
        foreach (Vector2 item in coordsList)
        {
            unitedDict[item].GetComponent<DropMovement>().CheckSides();
        }
    }
    //a metod to convert total sesonds to minutes and seconds
    public void CalculateTime(int secondsUnfiltered, 
    out int minutes, out int seconds){
        minutes = secondsUnfiltered / 60;
        seconds = secondsUnfiltered % 60;
    }
}
//определим класс сравнения для векторных величин класса Vector2
public class Vector2ComparerLRBT : IComparer<Vector2>
{
    public int Compare(Vector2 v1, Vector2 v2)
    {
        if (v1.y == v2.y)
        {
            if (v1.x == v2.x)
            {
                return 0;
            }
            if (v1.x > v2.x)
            {
                return 1;
            }
            return -1;
        }
        if (v1.y > v2.y)
        {
            return 1;
        }
        return -1;
    }

}
