/*
 * Scripted driver for boats that do not learn: an attacker that cycles through waypoint targets,
 * or a boat that sails straight ahead. Every physics step it first sends the boat back to its
 * start pose if it has left the radius initialScaleMax. It then grades its threat by distance and
 * heading toward the origin, updating tag, perception label and colour. Driving comes from the
 * keyboard, from obstacle avoidance when checkObstacle reports objects, or from the role.
 */
using NWH.DWP2.ShipController;
using UnityEngine;
using UnityEngine.Perception.GroundTruth;

public class USVExpertController : MonoBehaviour
{
    public enum Position
    {
        attackerUSV,
        boatUSV
    }
    public Position position;
    public bool whether_to_avoid_obstacles = true;
    public float initialScaleMin = 60f;
    public float initialScaleMax = 60f;
    public float Go_V = 0.4f;
    public bool isHandControl;

    public GameObject changeColorOBJ;
    public System.Collections.Generic.List<Transform> targets = new System.Collections.Generic.List<Transform>();

    private int target_index = 0;
    private AdvancedShipController controller;
    private bool hasObstacle;
    private int isDanger;
    private Vector3 StartingPos;
    private Quaternion StartingRot;

    private void Awake()
    {
        controller = GetComponent<AdvancedShipController>();
        StartingPos = transform.position;
        StartingRot = transform.rotation;
    }
    private void FixedUpdate()
    {
        OutBounds();
        IsDanger();
        if (isHandControl)
        {
            controlHandler();
        }
        else
        { 
        if (GetComponent<checkObstacle>().gameObjects.Count == 0)
        {
            hasObstacle = false;
        }
        else
        {
            hasObstacle = true;
        }
        // Avoidance takes priority over the role, and turning whether_to_avoid_obstacles off makes
        // obstacles ignored.
        if (hasObstacle && whether_to_avoid_obstacles)
        {
           var obstacle = GetComponent<checkObstacle>().closestObj.transform;
           avoidObstacle(obstacle);
         }
        else if (position == Position.attackerUSV)
        {
            if (goToTarget(target_index))
            {
                // Advances to the next waypoint on arrival and wraps to the first after the last;
                // ResetScene sets the index back to 0.
                target_index = (target_index + 1) % targets.Count;
            }
        }
        else if (position == Position.boatUSV)
        {
            goAhead();
        }
        }
    }

    

    public bool goToTarget(int target_index)
    {
        float ang = getAngle(transform.forward, targets[target_index].position - transform.position);

        float Throttle = Go_V;
        // Steering saturates at 20 degrees of heading error: 10 degrees gives 0.5 and 45 gives 1,
        // while throttle stays at Go_V whatever the angle.
        float Steering = Mathf.Clamp(ang / 20, -1f, 1f);

        Act(Throttle, Steering);

        // Arrival means being within 1 unit of the target in full 3D distance.
        if (Vector3.Distance(targets[target_index].position, transform.position) <= 1f)
        {
            return true;
        }

        return false;
    }

    public void avoidObstacle(Transform obstacle)
    {
        float ang = getAngle(transform.forward, obstacle.transform.position - transform.position);
        float Throttle = 0;
        float Steering = 0;
        // An obstacle more than 90 degrees off the bow is ignored. Otherwise -90/ang has a
        // magnitude of at least 1, so the steering is always full lock away from it: 30 degrees
        // right gives -1, 45 left gives +1, and dead ahead gives negative infinity, which clamps
        // to -1.
        if (ang > 90f||ang < -90f)
        {
            Throttle = Go_V;
        }
        else { 
            Throttle = Go_V;
            Steering = Mathf.Clamp(-90f/ang,-1f,1f);
        }
      
        Act(Throttle,Steering);
    }

    public float getAngle(Vector3 dirA, Vector3 dirB)//A向量为第一个向量（自己的朝向），B向量为要转向的向量
    {
        dirA -= Vector3.Project(dirA, Vector3.up);//减去第一个向量的y轴分量
        dirB -= Vector3.Project(dirB, Vector3.up);//减去第二个向量的y轴分量

        float angle = Vector3.Angle(dirA, dirB);//求两个向量的夹角

        float sign = (Vector3.Dot(Vector3.up, Vector3.Cross(dirA, dirB)) < 0) ? -1 : 1;//通过y轴的叉乘，来判断方向用于意向判断顺时针逆时针

        // The result lies in -180..180, and a direction to the right of dirA is positive; for
        // example, forward against right gives +90, and exactly opposite vectors give +180.
        return angle * sign;
    }

    //转向目的位置
    public void arriveToPosition(Vector3 position, float movespeed = 4)
    {
        // Moves the transform directly, bypassing the rigidbody, by at most movespeed units per
        // second of frame time.
        transform.localPosition = Vector3.MoveTowards(gameObject.transform.localPosition, position, movespeed * Time.deltaTime);
    }
    //手动控制
    public void controlHandler()
    {
        float Throttle =  Mathf.Clamp(Input.GetAxis("Vertical"), -1f, 1f);
        float Steering =  Mathf.Clamp(Input.GetAxis("Horizontal"), -1f, 1f);
        Act(Throttle, Steering);
    }
    //前进
    public void goAhead()
    {
       
        float Throttle =  Go_V;
        float Steering = 0;
        Act(Throttle, Steering);
    }
    //初始化位置
    public void initialPositionandRotation()
    {
        float initialScale = UnityEngine.Random.Range(initialScaleMin, initialScaleMax);
        int slot = UnityEngine.Random.Range(0, 36);
        float Angle = slot * 10f;
        float posX = initialScale * Mathf.Cos(Angle * Mathf.Deg2Rad);
        float posZ = initialScale * Mathf.Sin(Angle * Mathf.Deg2Rad);
        transform.position = new Vector3(posX, 0.5f, posZ);
        
        Vector3 dir = Vector3.zero - transform.position;
        if (slot < 18)
        {
            // Offsets of 65 to 85 degrees, wider than the agents' 40 to 80, start these boats
            // heading more across the centre than toward it.
            transform.forward = Quaternion.AngleAxis(UnityEngine.Random.Range(-85f, -65), Vector3.up) * dir;  
        }
        else
        {
            transform.forward = Quaternion.AngleAxis(UnityEngine.Random.Range(65, 85f), Vector3.up) * dir;
        }
       
        controller.vehicleRigidbody.angularVelocity = Vector3.zero;
        controller.vehicleRigidbody.velocity = Vector3.zero;
    }
   
    public void ResetPositionandRotation()
    {
        this.transform.position = StartingPos;
        this.transform.rotation = StartingRot;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        ResetTargetIndex();
    }

    public void IsDanger()
    {
        var distance = Vector3.Distance(transform.position, Vector3.zero);
        var ang = getAngle(Vector3.zero - transform.position, transform.forward);
        // Beyond 40 units the boat is 1 (ship_doubt) when its heading is within 25 degrees of the
        // origin and 0 (ship_regular) otherwise; within 40 units it is 2 (ship_danger), the tag
        // that DefenderUSVAgent and ListenCollide react to.
        if (distance > 40f)
        {
            if (ang > -25 && ang < 25f)
            {
                isDanger = 1;
                gameObject.tag = "ship_doubt";
                Labeling labeling = gameObject.GetComponent<Labeling>();
                // Clearing the list first leaves exactly one label, which is refreshed every step.
                labeling.labels.Clear();
                labeling.labels.Add("ship_doubt");
                labeling.RefreshLabeling();
            }
            else
            {
                isDanger = 0;
                gameObject.tag = "ship_regular";
                Labeling labeling = gameObject.GetComponent<Labeling>();
                labeling.labels.Clear();
                labeling.labels.Add("ship_regular");
                labeling.RefreshLabeling();
            }


        }
        else
        {
            isDanger = 2;
            gameObject.tag = "ship_danger";
            Labeling labeling = gameObject.GetComponent<Labeling>();
            labeling.labels.Clear();
            labeling.labels.Add("ship_danger");
            labeling.RefreshLabeling();
        }
        changeColor();
    }

    public int get_isDanger()
    {
        return isDanger;
    }

    public AdvancedShipController getController()
    {
        return controller;
    }

    public void changeColor()
    {
        // 0 is green, 1 is the fixed Color32 value, and any other value, including 2, is red.
        if(isDanger == 0)
        changeColorOBJ.GetComponentInChildren<Renderer>().material.color = Color.green;
        else if (isDanger == 1)
        {
            changeColorOBJ.GetComponentInChildren<Renderer>().material.color = new Color32(248, 100, 0, 255);
        }
        else
            changeColorOBJ.GetComponentInChildren<Renderer>().material.color = Color.red;
    }

    public void ResetTargetIndex()
    {
        target_index = 0;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("wall"))
        {
            ResetPositionandRotation();
        }
    }

    private void OutBounds()
    {
        // Uses initialScaleMax as the arena radius, so the default allows 60 units from the origin
        // before a reset.
        if (Vector3.Distance(Vector3.zero, transform.position) > initialScaleMax)
        {
            ResetPositionandRotation();
        }
    }

    private void Act(float Throttle, float Steering)
    {
        controller.input.Throttle = Throttle;
        controller.input.Steering = Steering;

    }
}
