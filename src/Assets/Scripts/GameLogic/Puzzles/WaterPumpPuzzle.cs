/*
 * Hides the water supply until the pump is turned. Start lowers the barrel by 2 and the bucket by
 * 0.4, and flattens the pipe on Z. Once the pump's yaw lies between 150 and 210 degrees, Update
 * reports the solve a single time. MoveBarrel then extends the pipe over two seconds, raises the
 * bucket back over five, makes the barrel drinkable and flattens the pipe again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterPumpPuzzle : MonoBehaviour
{

  public Transform waterPump, waterPipe, waterBucket;
  public WaterBarrel waterBarrel;
  bool isDone = false;
  Vector3 startScale;


  void Start()
  {
    waterBarrel.transform.position += 2 * Vector3.down;
    waterBucket.position += Vector3.down * 0.4f;
    startScale = waterPipe.localScale;
    waterPipe.localScale = new Vector3(waterPipe.localScale.x, waterPipe.localScale.y, 0);
  }

  void Update()
  {
    if (!isDone)
      if (waterPump.eulerAngles.y > 150f)
        if (waterPump.eulerAngles.y < 210f)
        {
          isDone = true;
          DeathValley.OnPuzzleSolved(0.2f);
          StartCoroutine(MoveBarrel());
        }
  }

  IEnumerator MoveBarrel()
  {
    Vector3 currentScale = waterPipe.localScale;
    // Animate licking
    for (float i = 0; i < 1; i += 0.5f * Time.deltaTime)
    {
      waterPipe.localScale = Vector3.Lerp(currentScale, startScale, i);
      yield return null;
    }

    // Lift bucket
    Vector3 startPos = waterBucket.position;
    // i grows by 0.2 per second, so the bucket takes about five seconds to rise its 0.4 units.
    for (float i = 0; i < 1; i += 0.2f * Time.deltaTime)
    {
      waterBucket.position = Vector3.Lerp(startPos, startPos + Vector3.up * 0.4f, i);
      yield return null;
    }

    // Drinkable
    waterBarrel.canDrink = true;

    // Animate licking
    for (float i = 0; i < 1; i += 0.5f * Time.deltaTime)
    {
      waterPipe.localScale = Vector3.Lerp(startScale, currentScale, i);
      yield return null;
    }
  }
}
