/*
 * Tests player movement in the hub by setting Input axes and buttons and stepping frames: walking,
 * running, turning, stopping, and a dash with a cooldown that dodges damage. It also tests
 * EntityState and Movement directly, without a scene. For EntityState, it checks how CurrentAction
 * is chosen by priority and which updates are refused while dashing or aiming. For Movement, it
 * checks dash timing, the default dash direction, the dead zone on small input, and dashing by
 * velocity.
 */
using Core.Implementations;
using UnityEngine;
using UnityWrappers.GameMechanics.AI;
using Xunit;

namespace Game.Tests
{
    public class MovementTests : HubTest
    {
        [Fact]
        public void HoldingHorizontalWalksRunsTurnsAndStops()
        {
            LoadHub();
            var animator = Get<Animator>("Player");

            Input.SetAxis("Horizontal", 1f);
            Host.Frames(60);
            float walked = PlayerX;
            // Sixty frames of walking take the player past 1.5 units, with IsMoving set and
            // IsRunning clear.
            Assert.True(walked > 1.5f);
            Assert.True(animator.GetBool("IsMoving"));
            Assert.False(animator.GetBool("IsRunning"));

            Input.SetButton("Running", true);
            Host.Frames(60);
            // The next 60 frames, spent running, must cover more than the walked distance plus one
            // unit.
            Assert.True(PlayerX - walked > walked + 1f);
            Assert.True(animator.GetBool("IsRunning"));

            Input.SetButton("Running", false);
            Input.SetAxis("Horizontal", -1f);
            Host.Frames(30);
            // Thirty frames of left input flip the player's horizontal scale to -1.
            Assert.Equal(-1f, Find("Player").transform.localScale.x);

            Input.SetAxis("Horizontal", 0f);
            // After input is released and 60 frames pass, x does not change over another 30 frames
            // (to three decimals), and IsMoving is clear.
            Host.Frames(60);
            float stopped = PlayerX;
            Host.Frames(30);
            Assert.Equal(stopped, PlayerX, 3);
            Assert.False(animator.GetBool("IsMoving"));
        }

        [Fact]
        public void DashSlidesAgainstFacingOncePerCooldownAndDodgesDamage()
        {
            LoadHub();
            float start = PlayerX;
            Press("Dash");
            Host.Frames(20);
            // With no input, the dash carries the player 5 units toward negative x from the start.
            Assert.Equal(start - 5f, PlayerX, 1);

            // A second dash inside the cooldown leaves the position unchanged.
            Press("Dash");
            Host.Frames(20);
            Assert.Equal(start - 5f, PlayerX, 1);

            // Forty more frames clear the cooldown. Damage taken four frames into the new dash is
            // dodged: health stays at 100 and the dodge line is logged.
            Host.Frames(40);
            Press("Dash");
            Host.Frames(4);
            var combatant = Get<Combatant>("Player");
            combatant.TakeDamage(20f, Find("Enemy"));
            Assert.Equal(100f, combatant.CurrentHealth);
            Assert.Contains("УКЛОНИЛСЯ", Log.ToString());
        }

        [Fact]
        public void EntityStatePicksTheActionByPriorityAndBlocksFlagsWhileDashingOrAiming()
        {
            var state = new EntityState();
            state.UpdateMovement(true, true, 6f, Vector2.right);
            // Moving with the run flag gives Running. Attacking then takes priority over it.
            Assert.Equal(EntityAction.Running, state.CurrentAction);
            state.UpdateAttack(true);
            Assert.Equal(EntityAction.Attacking, state.CurrentAction);
            // A dash is not blocked by attacking; while dashing, movement, aim, jump and attack are ignored.
            state.UpdateDash(true, Vector2.left);
            Assert.Equal(EntityAction.Dashing, state.CurrentAction);
            state.UpdateMovement(true, false, 3f, Vector2.right);
            state.UpdateAim(true, Vector2.right);
            state.UpdateJump(true, false, false);
            state.UpdateAttack(true);
            Assert.Equal(EntityAction.Dashing, state.CurrentAction);
            Assert.Equal(Vector2.left, state.MoveDirection);
            // Damage beats the dash, and ending it leaves nothing set.
            state.UpdateDamageble(true);
            Assert.Equal(EntityAction.IsTakingDamage, state.CurrentAction);
            state.UpdateDamageble(false);
            Assert.Equal(EntityAction.Idle, state.CurrentAction);

            // Aiming is refused while attacking; once aiming, a dash and movement are refused.
            state.UpdateAttack(true);
            state.UpdateAim(true, Vector2.right);
            Assert.False(state.IsAiming);
            state.UpdateAttack(false);
            state.UpdateAim(true, Vector2.right);
            state.UpdateDash(true, Vector2.left);
            state.UpdateMovement(true, true, 6f, Vector2.right);
            Assert.Equal(EntityAction.Aiming, state.CurrentAction);

            // Setting Dead clears both IsAlive and IsAiming.
            state.SetAction(EntityAction.Dead);
            Assert.False(state.IsAlive);
            Assert.False(state.IsAiming);
        }

        [Fact]
        public void MovementDashCooldownCountsFromTheStartAndSmallInputIsNone()
        {
            var move = new Movement(3f, dashDuration: 0.2f, dashCooldown: 1f);
            // A dash started with a zero direction defaults to Vector2.right.
            move.StartDash(Vector2.zero);
            Assert.True(move.IsDashing);
            Assert.Equal(Vector2.right, move.DashDirection);

            // Thirteen updates end the 0.2 s dash. CanDash is still false 50 frames later and true
            // after 61, which fits a one-second cooldown counted from StartDash at 60 frames per
            // second.
            for (int i = 0; i < 13; i++) move.UpdateTargetVelocity();
            Assert.False(move.IsDashing);
            Host.Frames(50);
            Assert.False(move.CanDash());
            Host.Frames(11);
            Assert.True(move.CanDash());

            // A horizontal input of 0.05 counts as no input: nothing runs and the target velocity
            // is zero. Straight-up input does not run either, while 0.5 does, with a target x of
            // 2.5.
            move.Move(new Vector2(0.05f, 0f), true);
            Assert.False(move.IsRunning);
            Assert.Equal(Vector2.zero, move.TargetVelocity);
            move.Move(new Vector2(0f, 1f), true);
            Assert.False(move.IsRunning);
            move.Move(new Vector2(0.5f, 0f), true);
            Assert.True(move.IsRunning);
            Assert.Equal(2.5f, move.TargetVelocity.x, 3);

            // A dash begun without a transform goes by velocity, even when updated with one.
            var body = new GameObject("Body").transform;
            body.position = new Vector3(10f, 0f, 0f);
            move.StartDash(Vector2.left);
            move.UpdateTargetVelocity(body);
            Assert.Equal(10f, body.position.x);
            // The body stays at 10 while the velocity is -25. This matches the scene's 5-unit
            // dash, since 5 units over 0.2 s is 25 units per second.
            Assert.Equal(-25f, move.CurrentVelocity.x, 3);
        }
    }
}
