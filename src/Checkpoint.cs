/*
 * Marks the checkpoint as activated when an object tagged PlayerSensor enters its trigger, then
 * switches it to the activated material and plays its audio.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    public bool activated = false;
    public Material defaultMaterial;
    public Material activatedMaterial;


    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// The material follows the activated flag, which GameManager checks before allowing a stage
    /// advance.
    /// </summary>
    public void UpdateMaterial()
    {
        MeshRenderer renderer = GetComponent<MeshRenderer>();

        if (activated)
            renderer.material = activatedMaterial;
        else
            renderer.material = defaultMaterial;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "PlayerSensor")
        {
            activated = true;
            UpdateMaterial();
            GetComponent<AudioSource>().Play();
        }
    }
}
