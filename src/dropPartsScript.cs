/*
 * Animates a dropped part that flies up, lands and is later picked up for money. Start rolls
 * random launch, sideways and spin speeds. Each Update moves the child sprite along its local y
 * while the parent turns around z, with gravity slowing the rise. On its first fall below
 * dropPosition the child lands, is tagged "dropParts" and counted in planet.dropPartsLength.
 * getParts or removeParts later take it out of that count, and colect pays moneyValue and destroys
 * the object.
 */
using UnityEngine;
using System.Collections;

public class dropPartsScript : MonoBehaviour
{
    private planetScript planet;
    private GameObject parts;
    private float dropPosition;
    private float upPower;
    private float sidePower;
    private float rotatePower;
    private float gravity = 7f;
    private float mostHighPosition;

    public int moneyValue = 1;

    private bool once = true;
    private bool getOnce = true;

    void Start()
    {
        planet = GameObject.FindWithTag("planet").GetComponent<planetScript>();
        parts = transform.GetChild(0).gameObject;

        // Launch speed between 1 and 5. Gravity 7 is subtracted every second, so a roll of 5 keeps
        // the child rising for about 0.7 s.
        upPower = 1f + random(4f);
        float sideMax = 7f;

        sidePower = -sideMax + random(sideMax * 2f);

        parts.transform.localRotation = Quaternion.Euler(0, 0, random(360));
        rotatePower = -360f + random(360 * 2);

        dropPosition = 11.4f + random(1.4f);
    }

    void Update()
    {

       
        // When the parent's z angle lies strictly between 60 and 100 degrees, the part is paid out
        // at once, before any movement this frame.
        if (60f< transform.localEulerAngles.z && transform.localEulerAngles.z< 100f) {
            colect();
            return;
        }
        


        // The first frame below dropPosition lands the part with a small bounce. Every later frame
        // below it returns early, which keeps the landed part still.
        if (parts.transform.localPosition.y < dropPosition)
        {
            if (once)
            {
                upPower = 1f;
                // Picks a new sideways speed anywhere between -sidePower and +sidePower, whatever
                // the sign of sidePower.
                sidePower = -sidePower + random(sidePower * 2f);
                rotatePower = -360f + random(360 * 2);

                parts.transform.localPosition = new Vector2(0f, dropPosition);
                parts.tag = "dropParts";
                planet.dropPartsLength++;
                
                once = false;
            }
            else
                return;
        }

        parts.transform.localPosition = new Vector2(0f, parts.transform.localPosition.y + upPower * Time.deltaTime);
        transform.localRotation = Quaternion.Euler(0f, 0f, transform.localEulerAngles.z + sidePower * Time.deltaTime);
        parts.transform.localRotation = Quaternion.Euler(0, 0, parts.transform.localEulerAngles.z + rotatePower * Time.deltaTime);

        upPower -= gravity * Time.deltaTime;
    }
    
    public void getParts()
    {
        if (!getOnce)
            return;

        planet.sePlay(false);

        parts.tag = "Finish";
        planet.dropPartsLength--;
        upPower = 10f;
        sidePower = 50f;

        // Snapping to dropPosition gets past the early return in Update. The part then flies up at
        // 10 while the parent turns at 50 degrees per second.
        if (this.parts.transform.localPosition.y < this.dropPosition)
            this.parts.transform.localPosition = new Vector2(0f, dropPosition);

        getOnce = false;
        Invoke("colect", 3);
    }

    public void removeParts()
    {
        StartCoroutine(removePartsSetup());
    }
    
    private IEnumerator removePartsSetup()
    {
        parts.tag = "Finish";
        planet.dropPartsLength--;
        planet.fadeSprite(parts, 1, 0, 0.3f);

        yield return new WaitForSeconds(0.3f + 0.1f);

        Destroy(gameObject);
    }

    private void colect()
    {
        planet.money += moneyValue;
        Destroy(gameObject);
    }

    private float random(float value)
    {
        // Random.Range(0, 10001) yields 0 to 10000, so the result is value times a factor from 0
        // to 1 in steps of 0.0001; random(4f) lies between 0 and 4.
        return value * (Random.Range(0, 10001) / 10000f);
    }
}
