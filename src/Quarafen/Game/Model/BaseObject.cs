using FarseerPhysics.Dynamics;
using UnityEngine;

namespace Quarafen.Game.Model
{
    /// <summary>
    /// Base for physics level objects. The Unity callbacks forward to the virtual Event methods, so
    /// subclasses override those instead.
    /// </summary>
    public class BaseObject : MonoBehaviour
    {
        public int idObject;
        public FSBodyComponent fsBody;
        
        public BodyType initBodyType = BodyType.Dynamic;

        protected Vector3 initPosition; //So that the object can be restarted to its position.
        protected float initRotation;
        public bool isSensor;
        public bool isBullet;
        
        //So that the client knows if this object changes its own color when hitting a mirror.
        //Must be changed from the inspector.
        public bool isMirror;
        public bool canDraw;
        
        //list of point containing initial points of objects. It also contains all points where light must be draw.
        //The separation point has a flag contain value 100.
        public Vector3[] listPoint;
        //These are important flags: Black river and Black platform don't depend on shadow layer.
        public bool existedBody = true;
        
        public TypeColor color = TypeColor.White;
        public TypeColor mirrorColor = TypeColor.White;
        
        // Use this for initialization
        void Awake()
        {
            AwakeEvent();
        }

        // Use this for initialization
        void Start()
        {
            StartEvent();
        }

        // Update is called once per frame
        void Update()
        {
            UpdateEvent();
        }

        public virtual void Setting()
        {

        }

        public virtual void Restart()
        {
            // Restores the pose recorded by the last Init, keeping the current x and y rotation.
            // Init then records that pose again and rebinds the body.
            transform.position = new Vector3(initPosition.x, initPosition.y, initPosition.z);
            Vector3 euler = transform.rotation.eulerAngles;
            euler.z = initRotation;
            transform.rotation = Quaternion.Euler(euler);
            Init();
        }

        public Vector3 InitPosition
        {
            get
            {
                return initPosition;
            }
        }

        /// <summary>
        /// Destroys only the component. Pose and flags stay, so Init can add a new body later.
        /// </summary>
        public virtual void RemoveFsBody()
        {
            if (fsBody != null)
            {
                Destroy(fsBody);
                fsBody = null;
            }
        }

        /// <summary>
        /// Records the current pose as the restart pose, ensures an FSBodyComponent exists, and
        /// copies the inspector body settings onto it.
        /// </summary>
        public virtual void Init()
        {
            initPosition = transform.position;
            initRotation = transform.rotation.eulerAngles.z;
            fsBody = gameObject.getOrAddComponent<FSBodyComponent>();
            if (fsBody == null)
            {
                Debug.Log(string.Format("Object name {0} has no FSBodyComponent", gameObject.name));
            }
            fsBody.Type = initBodyType;
            fsBody.isSensor = isSensor;
            fsBody.isBullet = isBullet;
            if (fsBody != null)
            {
                // Contact handlers cast the other body's UserData to find the owning object, as
                // BlackRiver and BlueDiamond do with Player.
                fsBody.PhysicsBody.UserData = this;
            }
        }

        public virtual void AwakeEvent()
        {

        }

        /// <summary>
        /// With existedBody false, no body is created here, and Init has to be called some other
        /// way before the body is used.
        /// </summary>
        public virtual void StartEvent()
        {
            if (existedBody)
            {
                Init();
            }
        }

        public virtual void UpdateEvent()
        {
            if (fsBody == null)
            {
                return;
            }
        }
    }
}
