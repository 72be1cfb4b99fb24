/*
 * Wraps a sticker's physics and textures. position and Push drive the transform and rigidbody, and
 * the two name setters switch the background and face textures through TPHelper. The object
 * destroys itself once its world y exceeds 6.
 */
using UnityEngine;

public class StickerObject : MonoBehaviour 
{
    public Rigidbody RigidBody;
    public TPHelper BackgroundTextureHelper;
    public TPHelper FaceTextureHelper;
    
    public float FadeOutTIme = 3f;

    // Use this for initialization
    void Start () {
    }
    
    // Update is called once per frame
    void Update () 
    {
        if(this.transform.position.y > 6f)
        {
            UnityEngine.Object.Destroy(this.gameObject);
        }
    }

    public Vector3 position
    {
        set
        {
            this.transform.position = value;
        }
    }

    public void Push(Vector3 direction)
    {
        RigidBody.AddForce (direction);
    }    

    public string backgroundName
    {
        set
        {
            BackgroundTextureHelper.SwitchTexture(value);
        }
    }

    public string faceName
    {
        set
        {
            FaceTextureHelper.SwitchTexture(value);
        }
    }
}
