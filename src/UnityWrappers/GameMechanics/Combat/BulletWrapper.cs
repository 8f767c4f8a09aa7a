/*
 * Makes a projectile unable to collide for a short delay after creation. Once the delay ends it
 * enables its collider and excludes the firing object's collider, and on its first collision it
 * deals Damage to any Combatant hit before destroying itself.
 */
using System.Collections;
using UnityEngine;
using UnityWrappers.GameMechanics.AI;

namespace UnityWrappers.GameMechanics.Combat
{
    public class BulletWrapper : MonoBehaviour
    {
        [Header("Bullet Settings")] 
        [SerializeField] private float _collisionDelay = 0.01f;
        
        private Collider2D _bulletCollider;
        private Collider2D _parentCollider;
        private bool _collisionsEnabled = false;
        
        public float Damage { get; set; }
        public GameObject ParentObj { get; set; }

        void Awake()
        {
            _bulletCollider = GetComponent<Collider2D>();
            
            // Отключаем коллайдер в начале
            if (_bulletCollider != null)
            {
                // Turned off here so no contact can register before the delay ends.
                _bulletCollider.enabled = false;
            }
            
            // Запускаем корутину для включения коллайдера
            StartCoroutine(EnableCollisionsAfterDelay());
        }

        System.Collections.IEnumerator EnableCollisionsAfterDelay()
        {
            // Awake runs during instantiation, so ParentObj is read only after this wait and a
            // value assigned right after creation is seen.
            yield return new WaitForSeconds(_collisionDelay);
            
            if (_bulletCollider != null)
            {
                _bulletCollider.enabled = true;
                _collisionsEnabled = true;
            }
            
            // Игнорируем коллизии с родительским объектом
            if (ParentObj != null)
            {
                // GetComponent returns a single Collider2D, so only that one collider on ParentObj
                // is excluded.
                _parentCollider = ParentObj.GetComponent<Collider2D>();
            }
            if (_bulletCollider != null && _parentCollider != null)
            {
                Physics2D.IgnoreCollision(_bulletCollider, _parentCollider, true);
            }
        }

        void OnCollisionEnter2D(Collision2D collision)
        {
            // Игнорируем столкновения если коллизии еще не включены
            if (!_collisionsEnabled)
                return;
            
            var target = collision.gameObject.GetComponent<Combatant>();
            if (target != null)
            {
                target.TakeDamage(Damage, null);
            }
            // Any collision destroys the bullet, whether or not it hit a Combatant.
            Destroy(gameObject);
        }
    }
}
