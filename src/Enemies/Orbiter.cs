/*
 * Places an enemy on a random orbit near the camera and keeps pulling it toward the orbit centre.
 * InitializeOrbit sets the centre, then the starting position on a circle around it, then a
 * sideways starting velocity. FixedUpdate adds a pull proportional to the distance from the
 * centre. LateUpdate keeps the object above a floor height and turns it to face the player.
 */
using Assets.Scripts.Game;
using UnityEngine;

namespace Assets.Scripts.Enemies
{
    public class Orbiter : MonoBehaviour
    {
        private static readonly float _minOrbitHeight = 5f;
        private static readonly float _maxOrbitHeight = 50f;
        private static readonly float _distanceFromPlayerXZ = 10f;
        private static readonly float _minOrbitRadius = 100f;
        private static readonly float _maxOrbitRadius = 200f;
        private static readonly float _minStartVelocityCoefficient = 25f;
        private static readonly float _maxStartVelocityCoefficient = 75f;
        private static readonly float _minForceCoefficient = 5f;
        private static readonly float _maxForceCoefficient = 10f;

        private bool _inOrbit;
        /// <summary>
        /// The centre sits 5–50 units above the main camera and 10 units from it on the XZ plane.
        /// </summary>
        public Vector3 CenterOfOrbit { get; private set; }

        private float forceCoefficient; // directional

        private void OnDisable()
        {
            _inOrbit = false;
        }

        private void FixedUpdate()
        {
            var rb = GetComponent<Rigidbody>();
            // The pull grows with distance, spring-like. At 150 units from the centre with a 0.02
            // s step, it gives 5 * 150 * 0.02 = 15.
            rb.AddForce(GravitationalForce(), ForceMode.Force);
        }

        private void LateUpdate()
        {
            // prevent orbiter from going through the ground
            if (transform.position.y < -74f)
            {
                transform.position = new Vector3(transform.position.x, -74f, transform.position.z);
            }
            transform.LookAt(Player.Instance.transform.position);
        }

        public void InitializeOrbit()
        {
            forceCoefficient = Random.Range(_minForceCoefficient, _maxForceCoefficient);
            if (Random.Range(0f, 1f) < 0.5f)
            {
                forceCoefficient *= -1f;
            }

            // Order matters: the position is measured from the centre, and the velocity direction
            // comes from facing the centre from that position.
            SetCenterOfOrbit();
            SetInitialPosition();
            SetInitialVelocity();
            _inOrbit = true;
        }

        private void SetCenterOfOrbit()
        {
            // randomize orbit around X/Z plane
            var height = Random.Range(_minOrbitHeight, _maxOrbitHeight);
            CenterOfOrbit = RandomWithMagnitudeOnXZ(height, _distanceFromPlayerXZ);
            // set orbit relative to camera, assuming player's on cart
            CenterOfOrbit += Camera.main.transform.position;
        }

        private void SetInitialPosition()
        {
            var orbitRadius = Random.Range(_minOrbitRadius, _maxOrbitRadius);
            // The start is 100–200 units from the centre, at the centre's height.
            transform.position = CenterOfOrbit + RandomWithMagnitudeOnXZ(0f, orbitRadius);
        }

        private void SetInitialVelocity()
        {
            transform.LookAt(CenterOfOrbit);
            var velocity = Random.Range(_minStartVelocityCoefficient, _maxStartVelocityCoefficient);
            if (Random.Range(0f, 1f) < 0.5f)
            {
                velocity *= -1f;
            }
            var rb = GetComponent<Rigidbody>();
            // After LookAt(CenterOfOrbit), transform.right is perpendicular to the line toward the
            // centre, so the start speed of 25–75 is tangential, clockwise or counter-clockwise.
            rb.velocity = velocity * transform.right;
        }

        private Vector3 GravitationalForce()
        {
            return _minForceCoefficient * (CenterOfOrbit - transform.position) * Time.fixedDeltaTime;
        }

        private Vector3 RandomWithMagnitudeOnXZ(float height, float magnitudeXZ)
        {
            // The float overload is used, so the angle covers the whole circle from 0 to 2π.
            var randomAngle = Random.Range(0, 2f * Mathf.PI); // in radians
            var x = magnitudeXZ * Mathf.Cos(randomAngle);
            var z = magnitudeXZ * Mathf.Sin(randomAngle);
            return new Vector3(x, height, z);
        }
    }
}
