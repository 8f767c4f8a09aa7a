/*
 * Runs the hub's enemy and player against each other by placing the player directly, stepping
 * frames, and reading EnemyVision, Combatant and the captured log. The first test follows a full
 * cycle: patrol with turning and boundary pauses, seeing the player, chasing, striking, losing the
 * player behind the wall and patrolling again. The other tests check that a dead player's input is
 * ignored and that a hiding spot shields the player from input and from sight. They also check
 * which of several candidates vision picks as its target.
 */
using Example;
using UnityEngine;
using UnityWrappers.GameMechanics.AI;
using UnityWrappers.Player;
using Xunit;

namespace Game.Tests
{
    public class EnemyTests : HubTest
    {
        static float EnemyX => Find("Enemy").transform.position.x;

        [Fact]
        public void EnemyPatrolsSeesChasesStrikesAndReturnsToPatrol()
        {
            LoadHub();
            var vision = Get<EnemyVision>("Enemy");
            var player = Get<Combatant>("Player");

            // Over 600 frames, min and max record how far the patrol reaches, and flipped records
            // whether the sprite ever faced left. The expected ends lie near 23 and 29.
            float min = EnemyX, max = EnemyX;
            bool flipped = false;
            for (int i = 0; i < 600; i++)
            {
                Host.Frames(1);
                min = Mathf.Min(min, EnemyX);
                max = Mathf.Max(max, EnemyX);
                flipped |= Find("Enemy").transform.localScale.x < 0f;
            }
            Assert.False(vision.HasTarget);
            Assert.InRange(min, 22.8f, 23.5f);
            Assert.InRange(max, 28.5f, 29.2f);
            Assert.True(flipped);
            Assert.Contains("Пауза 1.0 сек на границе", Log.ToString());

            // Placing the player at 20.5 puts them in view. Within 300 frames the enemy switches
            // from Patrol to Chase, logs an attack and lowers the player's health.
            Find("Player").transform.position = new Vector3(20.5f, 0f, 0f);
            Host.Frames(300);
            Assert.Equal(Find("Player").transform, vision.Target);
            Assert.Contains("Смена состояния: Patrol → Chase", Log.ToString());
            Assert.Contains("АТАКА!", Log.ToString());
            Assert.True(player.CurrentHealth < 100f);
            // The half-unit margin lets the enemy stop slightly past its attack distance.
            Assert.True(vision.DistanceToTarget <= vision.GetAttackDistance() + 0.5f);

            // Behind the wall the player is lost, and the enemy walks its patrol again.
            Find("Player").transform.position = new Vector3(10f, 0f, 0f);
            Host.Frames(30);
            Assert.False(vision.HasTarget);
            float lost = EnemyX;
            Host.Frames(120);
            // Comparing to one decimal place requires the enemy to have moved far enough to change
            // its rounded x.
            Assert.NotEqual(lost, EnemyX, 1);
        }

        [Fact]
        public void DeadPlayerTakesNoMoreInput()
        {
            LoadHub();
            var player = Get<Combatant>("Player");
            // Ninety damage leaves 10 of 100 health, so the enemy's strikes near 21.5 are expected
            // to kill the player within 300 frames.
            player.TakeDamage(90f);
            Find("Player").transform.position = new Vector3(21.5f, 0f, 0f);
            Host.Frames(300);
            Assert.False(player.IsAlive);
            Assert.False(Get<Animator>("Player").GetBool("IsAlive"));

            float x = PlayerX;
            Input.SetAxis("Horizontal", -1f);
            Press("Dash");
            Host.Frames(60);
            // Even with Horizontal held and Dash pressed, the dead player's x stays unchanged to
            // two decimals.
            Assert.Equal(x, PlayerX, 2);
        }

        [Fact]
        public void HidingSpotHidesThePlayerFromInputAndFromTheEnemy()
        {
            LoadHub();
            var hider = Get<PlayerMovementComponent>("Player");
            var vision = Get<EnemyVision>("Enemy");
            // At x 19 the player stands by the hiding spot. Fire1 hides them, snaps them to 19.5
            // and disables their sprite.
            Find("Player").transform.position = new Vector3(19f, 0f, 0f);
            Host.Frames(2);

            Press("Fire1");
            Assert.True(hider.InSteals);
            Assert.Equal(19.5f, PlayerX, 3);
            Assert.False(Get<SpriteRenderer>("Player").enabled);

            // While hidden, 300 frames of held input move nothing, the enemy finds no target and
            // health stays full.
            Input.SetAxis("Horizontal", 1f);
            Host.Frames(300);
            Input.SetAxis("Horizontal", 0f);
            Assert.Equal(19.5f, PlayerX, 3);
            Assert.False(vision.HasTarget);
            Assert.Equal(100f, Get<Combatant>("Player").CurrentHealth);

            Press("Fire1");
            Assert.False(hider.InSteals);
            Assert.True(Get<SpriteRenderer>("Player").enabled);
            Host.Frames(60);
            Assert.True(vision.HasTarget);

            // Out of a short hide, the enemy takes the player back only after its stealth delay.
            Press("Fire1");
            Press("Fire1");
            Host.Frames(10);
            Assert.False(vision.HasTarget);
            Host.Frames(30);
            Assert.True(vision.HasTarget);
        }

        [Fact]
        public void VisionPicksTheNearestLivingUnhiddenUnblockedTarget()
        {
            LoadHub();
            var enemy = Find("Enemy").transform;
            var vision = Get<EnemyVision>("Enemy");
            float ex = 23.5f;
            enemy.position = new Vector3(ex, 0f, 0f);

            // Creates a bare object on the player layer with a collider at the given x, which is
            // enough for vision to consider it.
            GameObject Target(string name, float x)
            {
                var go = new GameObject(name);
                go.layer = Scenes.PlayerLayer;
                go.transform.position = new Vector3(x, 0f, 0f);
                go.AddComponent<BoxCollider2D>();
                return go;
            }

            // The nearest candidate is dead, the next is the hidden player, and a third sits
            // behind the wall at 17. That leaves only Far as a valid target.
            var dead = Target("Dead", ex - 1f);
            dead.AddComponent<Combatant>().TakeDamage(1000f);
            Find("Player").transform.position = new Vector3(ex - 2f, 0f, 0f);
            Get<PlayerMovementComponent>("Player").GoToSteals(Find("Player").transform);
            var blocked = Target("Behind the wall", 17f);
            var far = Target("Far", ex + 6f);
            Host.Frames(1);
            Assert.Equal(far.transform, vision.Target);

            // Near, at 4 units, is chosen over Far, at 6 units, on the very next frame.
            var near = Target("Near", ex + 4f);
            Host.Frames(1);
            Assert.Equal(near.transform, vision.Target);
            Assert.False(vision.CanSeeTarget(blocked));
            Assert.True(vision.CanSeeTarget(far));
        }
    }
}
