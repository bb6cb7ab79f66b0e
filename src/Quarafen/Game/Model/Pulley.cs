/*
 * Builds a pulley from two hanging bodies and two ground anchors and draws the rope between them.
 * Setting places the anchors and bodies from the offset fields, makes both bodies dynamic with the
 * given densities and wires them into the pulley joint. Init records the start transform and calls
 * Setting instead of the base Init. UpdateEvent rebuilds a four-point line each frame (body A up
 * to its anchor, across to the other anchor, down to body B) and draws it, so Setting must run
 * first to allocate the points.
 */
using UnityEngine;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;

namespace Quarafen.Game.Model
{
    public class Pulley : BaseObject
    {
        public float densityBody1;
        public float densityBody2;
        public float offsetAnchor1;
        public float offsetAnchor2;
        public float offsetDistance1;
        public float offsetDistance2;
        public GameObject anchor1;
        public GameObject body1;
        public GameObject anchor2;
        public GameObject body2;
        public FSPulleyJointComponent joint;
        /// <summary>
        /// Applied to the level's rope material when the line is first created; the colour is set
        /// on that material itself, not on a copy.
        /// </summary>
        private Color ropeColor = new Color(0.549f, 0.5059f, 0.35686f);
        private Vectrosity.VectorLine ropeLine;

        public override void AwakeEvent()
        {
            base.AwakeEvent();
        }

        public override void Init()
        {
            initPosition = transform.position;
            initRotation = transform.rotation.eulerAngles.z;

            Setting();
        }

        public override void Setting()
        {
            base.Setting();

            listPoint = new Vector3[4];

            if(anchor1 != null)
            {
                anchor1.transform.localPosition = new Vector3(offsetAnchor1,0f,0f);
            }

            if(anchor2 != null)
            {
                anchor2.transform.localPosition = new Vector3(offsetAnchor2,0f,0f);
            }

            if(body1 != null)
            {
                // Each body sits at its anchor's X offset, displaced vertically by its
                // offsetDistance.
                body1.transform.localPosition = new Vector3(offsetAnchor1, offsetDistance1, 0f);

                FSShapeComponent shape = body1.GetComponent<FSShapeComponent>();
                // Density is set on the shape before the body component is fetched or added. There
                // is no null check, so each body object needs an FSShapeComponent.
                shape.Density = densityBody1;

                FSBodyComponent body = UnityExtensions.getOrAddComponent<FSBodyComponent>(body1);
                body.PhysicsBody.BodyType = FarseerPhysics.Dynamics.BodyType.Dynamic;
                body.PhysicsBody.FixedRotation = true;
            }

            if(body2 != null)
            {
                body2.transform.localPosition = new Vector3(offsetAnchor2, offsetDistance2, 0f);

                FSShapeComponent shape = body2.GetComponent<FSShapeComponent>();
                shape.Density = densityBody2;

                FSBodyComponent body = UnityExtensions.getOrAddComponent<FSBodyComponent>(body2);
                body.PhysicsBody.BodyType = FarseerPhysics.Dynamics.BodyType.Dynamic;
                body.PhysicsBody.FixedRotation = true;
            }

            if(joint != null)
            {
                joint.ComponentA = body1;
                joint.ComponentB = body2;
                // The ground anchors come from the anchor transforms, so anchor1 and anchor2 must
                // be set whenever a joint is.
                joint.GroundAnchorA = anchor1.transform;
                joint.GroundAnchorB = anchor2.transform;
            }
        }

        /// <summary>
        /// Replaces the base removal: only the two hanging bodies lose their physics components, so
        /// body1 and body2 must both be set.
        /// </summary>
        public override void RemoveFsBody()
        {
            FSBodyComponent body1com = body1.GetComponent<FSBodyComponent>();
            if(body1com != null)
            {
                Object.Destroy(body1com);
            }

            FSBodyComponent body2com = body2.GetComponent<FSBodyComponent>();
            if(body2com != null)
            {
                Object.Destroy(body2com);
            }
        }

        public override void Restart()
        {
            base.Restart();
        }

        public override void UpdateEvent()
        {
            if(joint == null)
            {
                return;
            }

            // The joint component can exist before its Farseer joint does; drawing waits until the
            // joint is there.
            if(joint.joint == null)
            {
                return;
            }

            Level.LevelBase _levelBase = Level.LevelBase.Instance;
            if(_levelBase == null)
            {
                return;
            }

            for(int i = 0; i < listPoint.Length; ++i)
            {
                listPoint[i] = Vector3.zero;
            }

            listPoint[0] = FSHelper.FVector2ToVector3(joint.joint.BodyA.Position);
            listPoint[1] = FSHelper.FVector2ToVector3(joint.joint.GroundAnchorA);
            listPoint[2] = FSHelper.FVector2ToVector3(joint.joint.GroundAnchorB);
            listPoint[3] = FSHelper.FVector2ToVector3(joint.joint.BodyB.Position);

            if(ropeLine == null)
            {
                _levelBase.ropeMaterial.color = ropeColor;

                // Created on the first frame that can be drawn, with the level's material and
                // width; later frames only swap in the updated points.
                ropeLine = new Vectrosity.VectorLine("RopeLine", listPoint, _levelBase.ropeMaterial, _levelBase.ropeWidth
                , Vectrosity.LineType.Continuous);
                ropeLine.sortingLayerID = 2;
                ropeLine.sortingOrder = 0;
                ropeLine.points3 = listPoint;
            }
            else
            {
                ropeLine.points3 = listPoint;
            }

            ropeLine.Draw3D();
        }
    }
}
