using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Bursts an object's visible lines into pieces that fly apart and vanish. The pieces are new
    /// objects of their own, so the object can be hidden or pooled right after Gib.
    /// </summary>
    public class Gibber : MonoBehaviour
    {
        /// <summary>
        /// Seconds before a piece is removed.
        /// </summary>
        [SerializeField]
        private float pieceLifetime = 2f;

        /// <summary>
        /// Range of the speed each piece flies off at.
        /// </summary>
        [SerializeField]
        private float minSpeed = 20f;

        [SerializeField]
        private float maxSpeed = 60f;

        public void Gib()
        {
            // Only lines on active objects are found, and disabled ones are skipped: only what is
            // visible bursts.
            foreach (LineRenderer line in GetComponentsInChildren<LineRenderer>())
            {
                if (line.enabled)
                {
                    CreatePiece(line);
                }
            }
        }

        private void CreatePiece(LineRenderer line)
        {
            GameObject piece = new GameObject(line.name + " (Gib)");
            piece.transform.position = line.transform.position;
            piece.transform.rotation = line.transform.rotation;
            piece.transform.localScale = line.transform.lossyScale;

            LineRenderer pieceLine = piece.AddComponent<LineRenderer>();
            pieceLine.useWorldSpace = line.useWorldSpace;
            pieceLine.sharedMaterial = line.sharedMaterial;
            pieceLine.startWidth = line.startWidth;
            pieceLine.endWidth = line.endWidth;
            pieceLine.startColor = line.startColor;
            pieceLine.endColor = line.endColor;
            Vector3[] points = new Vector3[line.positionCount];
            line.GetPositions(points);
            pieceLine.positionCount = points.Length;
            pieceLine.SetPositions(points);

            Rigidbody body = piece.AddComponent<Rigidbody>();
            body.useGravity = false;
            // Each piece flies off from where it was in a random direction.
            Vector3 direction = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
            body.velocity = direction * Random.Range(minSpeed, maxSpeed);

            Destroy(piece, pieceLifetime);
        }
    }
}
