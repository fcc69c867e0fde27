/*
 * Gives a reusable hit area two modes. In melee mode the collider is turned off, and each time the
 * object is enabled it overlap-checks a box on m_TargetLayer and invokes OnCollision for every
 * collider found. In projectile mode the physics trigger reports characters whose isAlly equals
 * m_TargetIsAlly, and UpdateLayer refreshes sprite sorting every 0.2 s. Owners subscribe to
 * OnCollision and apply the effect themselves.
 */
using UnityEngine;
/// <summary>
/// This is effect area requires layer mask
/// </summary>
public class CollisionEffectTrigger : MonoBehaviour
{
    /// <summary>
    /// Subscribers receive this trigger, so a handler such as MobArcher.Impact can unsubscribe from
    /// and destroy the projectile that hit.
    /// </summary>
    public CollisionAction OnCollision;
    public delegate void CollisionAction(CollisionEffectTrigger trigger, Character other);
    [SerializeField] private bool m_TargetIsAlly;
    [SerializeField] private bool m_IsMelee; // for something like melee slash / healing circle
    [SerializeField] private LayerMask m_TargetLayer;
    [SerializeField] private Vector2 m_EffectArea;
    private void Awake()
    {
        // melee uses an overlap check on enable, otherwise the physics collider is used
        GetComponent<Collider2D>().enabled = !m_IsMelee;
    }
    private void Start()
    {
        if (!m_IsMelee)
        {
            InvokeRepeating("UpdateLayer", 0f, 0.2f);
        }
        else
        {
            UpdateLayer();
        }
    }
    private void OnEnable()
    {
        if (m_IsMelee)
        {
            // On this path only the layer mask selects targets; the isAlly test is not applied.
            Collider2D[] _cols = Physics2D.OverlapBoxAll(transform.position, m_EffectArea, 0, m_TargetLayer);
            foreach(Collider2D _col in _cols)
            {
                OnCollision.Invoke(this, _col.GetComponent<Character>());
            }
        }
    }
    public void SetVelocity(Vector2 vel) 
    { 
        if(vel.x < 0)
        {
            // A leftward velocity mirrors the object along x, so its art faces the way it travels.
            transform.localScale = new Vector3(-1, 1, 1);
        }
        GetComponent<Rigidbody2D>().velocity = vel; 
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        Character _char = other.GetComponent<Character>();
        if (_char && _char.isAlly == m_TargetIsAlly)
        {
            OnCollision?.Invoke(this, _char);
        }
    }
    private void UpdateLayer()
    {
        foreach (SpriteRenderer _sr in GetComponentsInChildren<SpriteRenderer>())
            _sr.sortingOrder = Mathf.Abs(Mathf.FloorToInt(-transform.position.y * 100));
    }
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        // Shows the box size that the melee overlap check uses.
        Gizmos.DrawWireCube(transform.position, m_EffectArea);
    }
}
