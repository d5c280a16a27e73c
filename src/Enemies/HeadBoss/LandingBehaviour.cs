/*
 * Runs the head boss's arrival phase. On enable it resets the face animations, hides the eyes and
 * mouth, zeroes the cycle counters on the sucking and attacking behaviours, and picks a
 * destination 500 units out in a random horizontal direction at height 100. Each physics step it
 * turns toward the player and moves the rigidbody along a smoothstep curve from its start position
 * to that destination over three seconds. It then enables PoweringUpBehaviour and disables itself.
 */
using UnityEngine;
using Assets.Scripts.Anim;

namespace Assets.Scripts.Enemies.HeadBoss
{
    [RequireComponent(typeof(LineAnimation), typeof(PoweringUpBehaviour))]
    [RequireComponent(typeof(SuckingBehaviour))]
    [RequireComponent(typeof(Rigidbody))]
    public class LandingBehaviour : MonoBehaviour
    {
        private static readonly float ARRIVAL_TIME = 3.0f;

        [SerializeField] private GameObject[] eyes;
        [SerializeField] private GameObject mouth;

        private Rigidbody rb;
        private LineAnimation mouthAnim;
        private LineAnimation eyeAnim;

        //Mover
        private float elapsedTravelTime;
        private float travelTime;
        private Vector3 initialPos;
        private Vector3 destinationPos;

        public void OnEnable()
        {
            rb = GetComponent<Rigidbody>();
            // Chosen by component order: the first LineAnimation drives the mouth and the second
            // drives the eyes, so their order on the object matters.
            LineAnimation[] animators = GetComponents<LineAnimation>();
            mouthAnim = animators[0];
            eyeAnim = animators[1];
            
            Vector2 direction = Random.insideUnitCircle.normalized;
            direction *= 500f;
            Vector3 destination = new Vector3(direction.x, 100f, direction.y);
            destinationPos = destination;

            this.elapsedTravelTime = 0f;
            this.travelTime = ARRIVAL_TIME;
            // The flight starts from wherever the object is on enable.
            this.initialPos = transform.position;

            //Cleanup from previous life
            mouthAnim.ApplyState("Mouth Closed");
            eyeAnim.ApplyState("Eyes Closed");
            // The eyes open over 4 s, so the opening overlaps and outlasts the 3 s flight.
            eyeAnim.TransitionToState("Eyes Open", 4f);
            foreach (GameObject eye in eyes)
            {
                eye.SetActive(false);
            }
            mouth.SetActive(false);

            // Zeroing the counters on every enable gives each new life the full run of sucking
            // cycles before the boss explodes.
            GetComponent<SuckingBehaviour>().cycle = 0;
            GetComponent<AttackingBehaviour>().cycle = 0;
        }

        private void FixedUpdate()
        {
            //Eyes to look at target
            transform.LookAt(Player.Instance.transform.position);

            //Travel to destination, until the travel time has passed: the position can end a float
            //rounding step off destinationPos, so it is not compared
            if (elapsedTravelTime < travelTime)
            {
                elapsedTravelTime += Time.fixedDeltaTime;
                float lerp = elapsedTravelTime / travelTime;
                // The clamp keeps the last step, where elapsed overshoots travelTime, from passing
                // the destination.
                lerp = Mathf.Clamp(lerp, 0f, 1f);
                //https://en.wikipedia.org/wiki/Smoothstep
                lerp = lerp * lerp * (3 - 2 * lerp);
                // Smoothstep eases both ends. At t = 0.5 the boss is halfway, while at t = 0.25 it
                // has covered only 15.6% of the distance.
                Vector3 lerpedPos = Vector3.Lerp(initialPos, destinationPos, lerp);
                // The rigidbody is moved through the physics step rather than by setting the
                // transform directly.
                rb.MovePosition(lerpedPos);
            }
            else
            {
                // This is the handoff: the next phase starts, and this behaviour's FixedUpdate
                // stops running.
                GetComponent<PoweringUpBehaviour>().enabled = true;
                this.enabled = false;
            }
        }
    }
}
