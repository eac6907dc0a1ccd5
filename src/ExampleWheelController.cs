using UnityEngine;

// This script was used to control the wheel in the demo scene. Hold up and
// down to accelerate the wheel and see the vector blur effect on the wheel more
// clearly.

public class ExampleWheelController : MonoBehaviour
{
    private Rigidbody m_Rigidbody;

    public float acceleration;
    public Renderer motionVectorRenderer;

    private static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raised so the torque can spin the wheel well past Unity's default angular velocity cap.
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        else if(Input.GetKey(KeyCode.DownArrow))
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.Acceleration);

        // Maps spin to the shader amount: 10 rad/s around x gives -0.1. The clamp to ±0.25 is
        // reached at 25 rad/s.
        var amount = -m_Rigidbody.angularVelocity.x / 100f;

        if (motionVectorRenderer)
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(amount, -0.25f, 0.25f));
    }
}
