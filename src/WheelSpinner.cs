/*
 * Spins a prize wheel with 2D physics and pays out the item that stops nearest the arrow. Awake
 * and every finished spin work out the price (free once nextSpinDate has passed, otherwise
 * spinCost) and enable the button only if the player can afford it. PushWheel applies a random
 * torque. FixedUpdate waits for the wheel to slow down, then CountClosest picks the item, charges
 * the price, hands the item to WheelPrizer and raises spinCost.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WheelSpinner : MonoBehaviour
{
    public Rigidbody2D rb2d;
    public List<GameObject> items;
    GameObject closestObject;
    public GameObject arrow;
    float closestDistanceToArrow;
    Vector2 arrowPos;
    public bool wheelPushed;
    public Button spinBtn;
    public int price;

    public float speed = 360;
    public float andgularDrag = .3f;

    private void Awake()
    {
        CheckAviabilityToLaunch();
    }

    private void CheckAviabilityToLaunch()
    {
        price = 0;

        if (System.DateTime.Now>=PlayerData.instance.nextSpinDate)
        {
            price = 0;
            
        }
        else
        {
            //if it wasn't free spin, so we should recalculate spin price
            
            price = PlayerData.instance.spinCost;
        }

        // Currency equal to the price is enough, so a free spin with price 0 is enabled whenever
        // currency is not negative.
        if(price<=PlayerData.instance.Currency)
        {
            spinBtn.interactable=true;
        }
        else
        {
            spinBtn.interactable=false;
        }
    }

    public void PushWheel()
    {
        // Ignores presses while a spin is in progress.
        if(wheelPushed)
        {
            return;
        }

        Debug.Log(price);
        // A free spin moves the next free spin a day ahead and resets the cost to 10. Price 0
        // means nothing is charged when the wheel stops.
        if(System.DateTime.Now>=PlayerData.instance.nextSpinDate)
        {
            PlayerData.instance.nextSpinDate = System.DateTime.Now.AddDays(1);
            PlayerData.instance.spinCost = 10;
            price = 0;
        }

        spinBtn.interactable=false;


        speed= 360;
        andgularDrag = 1;

        // The arrow position is taken once, at push time, and reused by CountClosest.
        arrowPos = arrow.GetComponent<RectTransform>().position;

        // A large start value so any item is closer on the first comparison.
        closestDistanceToArrow = 10000;
        closestObject=null;

        rb2d = GetComponent<Rigidbody2D>();

        wheelPushed = true;

        // Integer Random.Range excludes 360, so the impulse is 360 to 719; drag ends up between
        // 1.1 and 1.6.
        speed = speed+ Random.Range(0,360);

        andgularDrag += Random.Range(0.1f, .6f);

        rb2d.angularDrag = andgularDrag;

        rb2d.AddTorque(speed,ForceMode2D.Impulse);
    }

    void FixedUpdate()
    {
        if (wheelPushed)
        {
            // Below 30 degrees per second the wheel is stopped dead and the prize is picked.
            // CountClosest clears wheelPushed, so this runs once per spin.
            if (rb2d.angularVelocity <= 30)
            {
                rb2d.angularVelocity = 0;

                CountClosest();  
            }
        }
    }

    void CountClosest()
    {
        foreach (GameObject item in items)
        {
            Vector2 itemPos = item.GetComponent<RectTransform>().position;
            // Only a strictly closer item wins, so on a tie the earlier item in the list is kept.
            if (Vector2.Distance(itemPos, arrowPos) < closestDistanceToArrow)
            {
                closestDistanceToArrow = Vector2.Distance(itemPos, arrowPos);
                closestObject = item;
            }
        }

        Debug.Log(closestObject);

        wheelPushed = false;

        spinBtn.interactable = true;

        // Display prize and spend coins
        PlayerData.instance.Currency -= price;

        FindObjectOfType<WheelPrizer>().RevenuePlayer(closestObject.GetComponent<WheelItem>());
        // The cost rises by 5 per spin up to 40: 10, 15, … 35, 40, 40.
        PlayerData.instance.spinCost += 5;
        if (PlayerData.instance.spinCost >= 40)
        {
            PlayerData.instance.spinCost = 40;
        }
        // Re-evaluates the price and the button state with the new cost.
        CheckAviabilityToLaunch();

    }
}
