/*
 * Moves the head boss through its attacking phase. On enable it works out a difficulty cycle from
 * the game level, sets every eye's missile delay from that cycle, and listens for eye deaths. Each
 * physics step it glides to a random destination, pauses, and picks another. Once a leg ends and
 * either all eyes are gone or the phase time has run out, it enables SuckingBehaviour and disables
 * itself.
 */
using Assets.Scripts.Game;
using UnityEngine;

namespace Assets.Scripts.Enemies.HeadBoss
{
  [RequireComponent(typeof(Rigidbody))]
  [RequireComponent(typeof(SuckingBehaviour))]
  public class AttackingBehaviour : MonoBehaviour
  {
    /// <summary>
    /// Destinations are built around these bases: x falls in 0..1000 and y in 100..250.
    /// </summary>
    private static int MIN_X = 500;
    private static int MIN_Y = 100;
    private static readonly int FIRST_WAVE = 8;
    private static readonly int WAVE_CYCLE = 8;

    [SerializeField]
    private GameObject[] eyes;

    [SerializeField]
    private float timeToSwitch;

    [SerializeField]
    private float[] firingRates;

    [SerializeField]
    private float[] minTravelTimes;

    [SerializeField]
    private float[] pauseTimes;

    private float pauseCountdown;
    private float elapsedTime;
    private Rigidbody rb;
    private float elapsedTravelTime;
    private float travelTime;
    private Vector3 initialPos;
    private Vector3 destinationPos;
    private int liveEyes;
    /// <summary>
    /// Stored one higher than the index it selects, so code that reads per-cycle arrays subtracts
    /// 1.
    /// </summary>
    public int cycle;

    public void OnEnable()
    {
      // Integer division truncates toward zero, so level 24 gives (24 - 8) / 8 = 2, and levels 1
      // to 15 all give 0.
      this.cycle = (GameManager.Instance.Level - FIRST_WAVE) / WAVE_CYCLE;
      this.elapsedTime = 0;
      this.rb = GetComponent<Rigidbody>();
      this.liveEyes = eyes.Length;
      foreach (var eyeObj in eyes)
      {
        var eye = eyeObj.GetComponent<HeadBossEye>();
        // Levels past the last configured entry reuse the last firing rate. minTravelTimes and
        // pauseTimes are later read at this same index, so they need at least that many entries.
        if (cycle >= firingRates.Length)
        {
          cycle = firingRates.Length - 1;
        }
        eye.missileDelay = firingRates[cycle];
        // OnDisable removes this handler, so repeated enables do not stack subscriptions.
        eye.OnEyeDestroyed += this.OnEyeDestroyed;
      }
      cycle++;
      SelectNewDestinationPos();
    }

    public void OnDisable()
    {
      foreach (var eyeObj in eyes)
      {
        eyeObj.GetComponent<HeadBossEye>().OnEyeDestroyed -= this.OnEyeDestroyed;
      }

    }

    private void FixedUpdate()
    {
      // The boss keeps facing the player while it travels and while it pauses.
      transform.LookAt(Player.Instance.transform.position);
      elapsedTime += Time.fixedDeltaTime;
      // Travels until the travel time has passed, when the eased lerp reaches time 1 and lands
      // on destinationPos; the position can end a float rounding step off, so it is not compared.
      if (elapsedTravelTime < travelTime)
      {
        elapsedTravelTime += Time.fixedDeltaTime;
        float time = elapsedTravelTime / travelTime;
        time = Mathf.Clamp(time, 0f, 1f);
        // https://stackoverflow.com/questions/13462001/ease-in-and-ease-out-animation-formula
        time = time * time * (3 - 2 * time);
        Vector3 newPos = Vector3.Lerp(initialPos, destinationPos, time);
        rb.MovePosition(newPos);
      }
      else if (liveEyes == 0 || elapsedTime >= timeToSwitch)
      {
        //Go to Sucking mode
        GetComponent<SuckingBehaviour>().enabled = true;
        enabled = false;
      }
      else
      {
        if (pauseCountdown > 0)
        {
          pauseCountdown -= Time.fixedDeltaTime;
          if (pauseCountdown <= 0)
          {
            SelectNewDestinationPos();
          }
        }
        else
        {
          // The first step after a leg ends arms the pause, and the following steps count it down
          // to the next leg.
          pauseCountdown = pauseTimes[cycle - 1];
        }
      }
    }

    private void SelectNewDestinationPos()
    {
      initialPos = transform.position;
      destinationPos = new Vector3(MIN_X + UnityEngine.Random.Range(-500f, 500f), MIN_Y + UnityEngine.Random.Range(0f, 150f), UnityEngine.Random.Range(-300f, 300f));
      // The travel time is random, between the cycle's minimum and twice that value.
      travelTime = UnityEngine.Random.Range(minTravelTimes[cycle - 1], minTravelTimes[cycle - 1] * 2);
      elapsedTravelTime = 0;
    }

    private void OnEyeDestroyed()
    {
      liveEyes--;
    }
  }
}
