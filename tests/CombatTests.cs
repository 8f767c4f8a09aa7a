/*
 * Drives the hub scene through simulated input and counted frames to check combat. It covers a
 * three-step melee combo on the enemy through to its death, charged and cancelled aimed shots,
 * Combatant attack and hurt cooldowns with health clamped at zero, and which kinds of damage a
 * dash or an aim lets the player dodge. Each test starts with LoadHub, moves the player by setting
 * its transform, holds or presses buttons and runs frames. It then reads health, state flags,
 * animator parameters, health-bar widths and the captured log.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityWrapper.Entity;
using UnityWrappers.GameMechanics.AI;
using Xunit;

namespace Game.Tests
{
    public class CombatTests : HubTest
    {
        /// <summary>
        /// Sets the player's x to the named object's x plus dx, and its y and z to 0. With the
        /// enemy at x = 5 and dx = -1.2, the player stands at 3.8, just left of it.
        /// </summary>
        static void PlaceBeside(string name, float dx)
        {
            Find("Player").transform.position = new Vector3(Find(name).transform.position.x + dx, 0f, 0f);
        }

        /// <summary>
        /// Reads the width of the object's rect. The cast throws InvalidCastException if the
        /// object's transform is not a RectTransform.
        /// </summary>
        static float BarWidth(string name) => ((RectTransform)Find(name).transform).rect.width;

        [Fact]
        public void ComboStepsDamageTheEnemyUntilItDies()
        {
            LoadHub();
            var enemy = Get<Combatant>("Enemy");
            var state = Get<EntityStateController>("Enemy");
            PlaceBeside("Enemy", -1.2f);

            Press("Fire1");
            Host.Frames(4);
            Assert.Equal(50f, enemy.CurrentHealth);
            Assert.True(state.IsDamageble);
            Assert.True(Get<Animator>("Enemy").GetBool("IsTakingDamage"));
            Assert.Contains("Enemy отброшен с силой 5", Log.ToString());
            // The bar is expected to be 200 wide at 60 health, so 50 of 60 shows as 200 × 50 / 60
            // ≈ 166.7, compared to one decimal place.
            Assert.Equal(200f * 50f / 60f, BarWidth("EnemyHealthBar"), 1);
            // The editor's revalidation keeps the bar's full width.
            typeof(UIBarScaler).GetMethod("OnValidate", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Get<UIBarScaler>("EnemyHealthBar"), null);
            Assert.Equal(200f * 50f / 60f, BarWidth("EnemyHealthBar"), 1);
            Host.Frames(8);
            Press("Fire1");
            Host.Frames(12);
            // Health of 38 and then 23 means the second and third presses take 12 and then 15.
            Assert.Equal(38f, enemy.CurrentHealth);
            Press("Fire1");
            Host.Frames(18);
            Assert.Equal(23f, enemy.CurrentHealth);
            Host.Frames(30);
            Assert.False(state.IsDamageble);

            // Three more presses follow, with waits of 12, 12 and 18 frames. The player is placed
            // again before each, so it stays 1.2 left of wherever the enemy now is.
            foreach (int wait in new[] { 12, 12, 18 })
            {
                PlaceBeside("Enemy", -1.2f);
                Press("Fire1");
                Host.Frames(wait);
            }
            // These three hits are expected to take the enemy from 23 to death, emptying its bar
            // to width 0.
            Assert.False(enemy.IsAlive);
            Assert.False(state.IsAlive);
            Assert.Equal(8, Find("Enemy").layer);
            Assert.Equal(0f, BarWidth("EnemyHealthBar"));
            Assert.False(Get<Animator>("Enemy").GetBool("IsAlive"));
            Assert.Contains("AI остановлен", Log.ToString());

            // Dead, it starts no new attack with the player beside it; a bar with no combatant
            // keeps its values.
            var bar = new GameObject("LooseBar", typeof(RectTransform));
            ((RectTransform)bar.transform).sizeDelta = new Vector2(200f, 20f);
            // A value of 1 out of 4 on the 200-wide bar gives the width of 50 checked below.
            bar.AddComponent<UIBarScaler>().SetValues(1f, 4f);
            // For 120 frames, two seconds at 1/60 s each, the player is kept beside the dead
            // enemy, giving its AI every chance to start an attack.
            for (int i = 0; i < 120; i++)
            {
                PlaceBeside("Enemy", -1.2f);
                Host.Frames(1);
            }
            Assert.False(Get<EnemyAI>("Enemy").IsAttacking());
            Assert.Equal(50f, BarWidth("LooseBar"), 1);
            // The log is searched for the exception's name, so any NullReferenceException that
            // reached the log during the run fails the test.
            Assert.DoesNotContain("NullReferenceException", Log.ToString());
        }

        [Fact]
        public void AimedShotHitsTheEnemyAndTheWallAndRCancels()
        {
            LoadHub();
            var enemy = Get<Combatant>("Enemy");
            // Dashing back through the player's own shot neither hurts nor stops it.
            Input.SetButton("Fire2", true);
            Host.Frames(61);
            Input.SetButton("Fire2", false);
            Host.Frames(40);
            Input.SetAxis("Horizontal", -1f);
            Host.Frames(2);
            Press("Dash");
            Input.SetAxis("Horizontal", 0f);
            Host.Frames(20);
            // The player, now past x = 4, is still behind its bullet at full health, with the
            // checked word absent from the log. Passing through the shot neither hit the player
            // nor counted as a dodge.
            Assert.True(PlayerX > 4f);
            Assert.True(Find("Bullet(Clone)").transform.position.x > PlayerX);
            Assert.Equal(100f, Get<Combatant>("Player").CurrentHealth);
            Assert.DoesNotContain("УКЛОНИЛСЯ", Log.ToString());
            // After 150 more frames the bullet is expected to be gone from the scene.
            Host.Frames(150);
            Assert.DoesNotContain(Host.Objects, g => g.name == "Bullet(Clone)");

            // Three units left of the enemy, a shot toward +x crosses it.
            PlaceBeside("Enemy", -3f);
            Input.SetButton("Fire2", true);
            Host.Frames(61);
            Input.SetButton("Fire2", false);
            Host.Frames(1);
            var bullet = Find("Bullet(Clone)");
            var body = bullet.GetComponent<Rigidbody2D>();
            // A full charge has no spread left, so the shot flies straight.
            Assert.Equal(new Vector2(5f, 0f), body.velocity);
            Input.SetButton("Fire2", true);
            Host.Frames(20);
            Input.SetButton("Fire2", false);
            // Splitting on the phrase gives one more piece than it occurs. Three pieces mean two
            // aims so far, so this 20-frame hold right after a shot did not start a third.
            Assert.Equal(3, Log.ToString().Split("Started aiming").Length);
            Host.Frames(40);
            // The straight shot is expected to take the enemy to 50 and to be gone 40 frames
            // later.
            Assert.Equal(50f, enemy.CurrentHealth);
            Assert.DoesNotContain(Host.Objects, g => g.name == "Bullet(Clone)");

            // The cooldown holds back the next aim, and R while aiming cancels the shot.
            Find("Player").transform.position = new Vector3(19f, 0f, 0f);
            // Walking left for 10 frames makes the later full-charge shot fly toward negative x,
            // as checked below.
            Input.SetAxis("Horizontal", -1f);
            Host.Frames(10);
            Input.SetAxis("Horizontal", 0f);
            Input.SetButton("Fire2", true);
            Host.Frames(30);
            Input.SetButton("Fire2", false);
            Input.SetButton("R", true);
            Host.Frames(2);
            Input.SetButton("R", false);
            Assert.DoesNotContain(Host.Objects, g => g.name == "Bullet(Clone)");

            Input.SetButton("Fire2", true);
            Host.Frames(61);
            Input.SetButton("Fire2", false);
            Host.Frames(2);
            Assert.True(Find("Bullet(Clone)").GetComponent<Rigidbody2D>().velocity.x < 0f);
            Host.Frames(30);
            Assert.DoesNotContain(Host.Objects, g => g.name == "Bullet(Clone)");
            // The shot toward negative x leaves the enemy at 50.
            Assert.Equal(50f, enemy.CurrentHealth);
        }

        [Fact]
        public void CombatantRefusesWhenDeadHurtOrCoolingAndClampsHealth()
        {
            LoadHub();
            var player = Get<Combatant>("Player");
            var enemy = Get<Combatant>("Enemy");

            // These are direct calls with no input. An attack runs for under 20 frames, and
            // CanAttack stays false until somewhere between 20 and 50 frames have passed.
            player.Attack(Vector2.right);
            Assert.True(player.IsAttacking);
            Assert.False(player.CanAttack());
            Host.Frames(20);
            Assert.False(player.IsAttacking);
            Assert.False(player.CanAttack());
            Host.Frames(30);
            Assert.True(player.CanAttack());

            // Being hurt blocks attacking for up to 20 frames. Damage of 0 leaves the 95 that 5
            // damage made of 100.
            player.TakeDamage(5f);
            Assert.False(player.CanAttack());
            player.TakeDamage(0f);
            Assert.Equal(95f, player.CurrentHealth);
            Host.Frames(20);
            Assert.True(player.CanAttack());

            // Overkill clamps health at 0 rather than going negative, further damage keeps it
            // there, and a dead combatant cannot attack.
            enemy.TakeDamage(500f);
            Assert.Equal(0f, enemy.CurrentHealth);
            enemy.TakeDamage(10f);
            Assert.Equal(0f, enemy.CurrentHealth);
            Assert.False(enemy.CanAttack());
        }

        [Fact]
        public void AttackerDamageIsDodgedByDashAndAimButPlainDamageOnlyByDash()
        {
            LoadHub();
            var player = Get<Combatant>("Player");
            var enemy = Get<Combatant>("Enemy");
            Host.Frames(30);

            // Five frames into holding Fire2, damage given as an attacking Combatant is dodged.
            // Plain damage with a source object still lands, taking health from 100 to 90.
            Input.SetButton("Fire2", true);
            Host.Frames(5);
            player.TakeDamage(enemy);
            Assert.Equal(100f, player.CurrentHealth);
            player.TakeDamage(10f, enemy.gameObject);
            Assert.Equal(90f, player.CurrentHealth);
            // R with Fire2 released ends the aim before the dash part of the test.
            Input.SetButton("R", true);
            Input.SetButton("Fire2", false);
            Host.Frames(30);

            // Four frames into a dash, both kinds of damage are dodged and health stays 90. Thirty
            // frames later the enemy's attack lands, 90 to 75, so it deals 15.
            Press("Dash");
            Host.Frames(4);
            player.TakeDamage(enemy);
            player.TakeDamage(10f, enemy.gameObject);
            Assert.Equal(90f, player.CurrentHealth);
            Host.Frames(30);
            player.TakeDamage(enemy);
            Assert.Equal(75f, player.CurrentHealth);
        }
    }
}
