/*
 * Drives a sliding platform on a prismatic joint whose motor direction follows one or two linked
 * buttons. Setting fixes the joint's axis, travel limits, motor force and resting speed from
 * direction, and Restart runs it again; Init sets the platform's collision filter. Each
 * UpdateEvent reads isOn, points the motor one way or the other and swaps the onState and offState
 * objects. It starts a sliding sound only when the requested speed differs from the speed the
 * joint held at the start of the frame, and the channel field holds that one sound so a new one
 * first stops the old.
 */
using UnityEngine;
using FarseerPhysics.Dynamics;
using Quarafen.Game.Manager;

namespace Quarafen.Game.Model
{
    public class Platform : BaseObject
    {
        /// <summary>
        /// Size of the motor speed; only its sign changes between the resting and the pressed
        /// state, so both directions move at the same rate.
        /// </summary>
        private const int SPEED = 2;
        public Direction direction;
        public FSPrismaticJointComponent joint;
        /// <summary>
        /// refButton2 only counts when refButton1 is also set; see isOn.
        /// </summary>
        public Button refButton1;
        public Button refButton2;
        public float lowerLimit;
        public float upperLimit;
        public GameObject onState;
        public GameObject offState;
        /// <summary>
        /// Sound currently playing for this platform; PlaySound replaces it, and the completion
        /// handler set in StopSound clears it.
        /// </summary>
        private SoundKit.SKSound channel;
        /// <summary>
        /// Motor speed read at the start of each UpdateEvent, before it is overwritten, and used to
        /// detect a change of direction.
        /// </summary>
        private float lastSpeed;

        /// <summary>
        /// True when a linked button is on. With only refButton1 set it mirrors that button, with
        /// both set it is their OR, and with refButton1 null it is false even if refButton2 is set.
        /// </summary>
        public bool isOn {
            get{
                bool result = false;

                if(refButton1 != null && refButton2 == null){
                    result = refButton1.isOn;
                }

                if(refButton1 != null && refButton2 != null){
                    result = refButton1.isOn || refButton2.isOn;
                }

                return result;
            }
        }
        /// <summary>
        /// Sets up the joint as the platform's resting state: Bottom and Left drive the motor
        /// toward positive speed, Top and Right toward negative, and UpdateEvent reverses each of
        /// these while isOn.
        /// </summary>
        public override void Setting()
        {
            // Bottom and Top share the vertical world axis and Left and Right share the horizontal
            // one; within each pair only the sign of the resting speed differs. Without a joint,
            // no case does anything.
            switch(direction)
            {
                case Direction.Bottom:
                    if(joint != null)
                    {
                        joint.enableLimit = true;
                        joint.lowerLimit = lowerLimit;
                        joint.upperLimit = upperLimit;
                        joint.useWorldAxis = true;
                        joint.worldAxis = new Vector2(0, 1);
                        // The motor force limit of 500 is the same in every case, so a load that
                        // needs more force than that can stall the platform.
                        joint.maxMotorForce = 500F;
                        joint.enableMotor = true;
                        joint.motorSpeed = SPEED;
                    }
                break;
                case Direction.Top:
                    if(joint != null)
                    {
                        joint.enableLimit = true;
                        joint.lowerLimit = lowerLimit;
                        joint.upperLimit = upperLimit;
                        joint.useWorldAxis = true;
                        joint.worldAxis = new Vector2(0, 1);
                        joint.maxMotorForce = 500F;
                        joint.enableMotor = true;
                        joint.motorSpeed = -SPEED;
                    }
                break;
                case Direction.Right:
                    if(joint != null)
                    {
                        joint.enableLimit = true;
                        joint.lowerLimit = lowerLimit;
                        joint.upperLimit = upperLimit;
                        joint.useWorldAxis = true;
                        joint.worldAxis = new Vector2(1, 0);
                        joint.maxMotorForce = 500F;
                        joint.enableMotor = true;
                        joint.motorSpeed = -SPEED;
                    }
                break;
                case Direction.Left:
                    if(joint != null)
                    {
                        joint.enableLimit = true;
                        joint.lowerLimit = lowerLimit;
                        joint.upperLimit = upperLimit;
                        joint.useWorldAxis = true;
                        joint.worldAxis = new Vector2(1, 0);
                        joint.maxMotorForce = 500F;
                        joint.enableMotor = true;
                        joint.motorSpeed = SPEED;
                    }
                break;

            }

            if(isOn){
                offState.SetActive(true);
                onState.SetActive(false);
            }

        }

        public override void Restart()
        {
            base.Restart();
            // Setting runs after the base restart so that the joint's resting speed is restored
            // for the new attempt.
            Setting();
        }

        public override void Init()
        {
            base.Init();

            if(fsBody != null)
            {
                // The mask leaves out Cat11 and Cat12. Farseer requires each body's mask to accept
                // the other's category, so the platform does not collide with bodies in those
                // categories, including other Cat12 bodies.
                fsBody.PhysicsBody.CollisionCategories = Category.Cat12;
                fsBody.PhysicsBody.CollidesWith =
                    Category.Cat1 |
                    Category.Cat2 |
                    Category.Cat3 |
                    Category.Cat4 |
                    Category.Cat5 |
                    Category.Cat6 |
                    Category.Cat7 |
                    Category.Cat8 |
                    Category.Cat9 |
                    Category.Cat10 |
                    Category.Cat13 |
                    Category.Cat14 |
                    Category.Cat15 |
                    Category.Cat16 |
                    Category.Cat17 |
                    Category.Cat18 |
                    Category.Cat19 |
                    Category.Cat20 |
                    Category.Cat21 |
                    Category.Cat22 |
                    Category.Cat23 |
                    Category.Cat24 |
                    Category.Cat25 |
                    Category.Cat26 |
                    Category.Cat27 |
                    Category.Cat28 |
                    Category.Cat29 |
                    Category.Cat30 |
                    Category.Cat31;
            }
        }

        void StopSound()
        {
            // There is nothing to stop when no sound is held or when it is already marked stopped.
            if (channel != null && !channel.isStoped)
            {
                // Muting happens at once. Restoring the volume, clearing isStoped and releasing
                // the field all wait for the completion handler, which is registered before stop
                // is called.
                channel.audioSource.volume = 0F;

                channel.setCompletionHandler(() => {
                    channel.audioSource.volume = 1F;
                    channel.isStoped = false;
                    channel = null;
                });

                channel.stop();
            }
        }

        void PlaySound()
        {
            // Stopping first keeps at most one platform sound held in channel.
            StopSound();

            if(SoundKit.instance != null)
            {
                AudioClip clip = SoundPool.Instance.platform;

                // Plays only 60 percent of the clip, so a 2 second clip is cut off at 1.2 seconds.
                channel = SoundKit.instance.playSoundInTime(clip, clip.length * 0.6f, 1);
            }
        }

        public override void UpdateEvent()
        {
            base.UpdateEvent();

            // If the body, the joint or the first button is missing, all motor and state updates
            // are skipped for the frame, and the joint keeps whatever speed it last had.
            if(fsBody == null)
            {
                return;
            }

            if(joint == null)
            {
                return;
            }

            if(refButton1 == null)
            {
                return;
            }

            // Captured before the switch so that each case compares its target against the joint's
            // speed from before this frame's change.
            lastSpeed = joint.motorSpeed;

            switch(direction)
            {
                case Direction.Bottom:
                    // Example after Setting with direction Bottom: motorSpeed is 2, so while the
                    // button is off the target of 2 matches and no sound plays. Once isOn turns
                    // true, the target of -2 differs and PlaySound runs.
                    if(isOn)
                    {
                        if(lastSpeed != -SPEED){
                            PlaySound();
                        }

                        joint.SetMotorSpeed(-SPEED);
                        // The on and off objects are set on every frame, not only when the state
                        // changes.
                        offState.SetActive(false);
                        onState.SetActive(true);
                    }else{
                        if(lastSpeed != SPEED){
                            PlaySound();
                        }
                        joint.SetMotorSpeed(SPEED);
                        offState.SetActive(true);
                        onState.SetActive(false);
                    }
                break;
                case Direction.Top:
                    if(isOn){
                         if(lastSpeed != SPEED){
                            PlaySound();
                        }
                        joint.SetMotorSpeed(SPEED);
                        offState.SetActive(false);
                        onState.SetActive(true);
                    }else{
                         if(lastSpeed != -SPEED){
                            PlaySound();
                        }
                        joint.SetMotorSpeed(-SPEED);
                        offState.SetActive(true);
                        onState.SetActive(false);
                    }
                break;
                case Direction.Right:
                    if(isOn){
                         if(lastSpeed != SPEED){
                            PlaySound();
                        }
                        joint.SetMotorSpeed(SPEED);
                        offState.SetActive(false);
                        onState.SetActive(true);
                    }else{
                         if(lastSpeed != -SPEED){
                            PlaySound();
                        }
                        joint.SetMotorSpeed(-SPEED);
                        offState.SetActive(true);
                        onState.SetActive(false);
                    }
                break;
                case Direction.Left:
                    if(isOn){
                         if(lastSpeed != -SPEED){
                            PlaySound();
                        }
                        joint.SetMotorSpeed(-SPEED);
                        offState.SetActive(false);
                        onState.SetActive(true);
                    }else{
                        if(lastSpeed != SPEED){
                            PlaySound();
                        }
                        joint.SetMotorSpeed(SPEED);
                        offState.SetActive(true);
                        onState.SetActive(false);
                    }
                break;

            }
        }
    }
}
