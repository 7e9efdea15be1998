/*
 * On each networked player object, non-local copies disable the listed components and move to the
 * EnemyPlayer layer. The local player locks and hides the cursor and switches off the main scene
 * camera. The serialization overrides write and read nothing.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerSetup : NetworkBehaviour
{
    public Behaviour[] componentsToDisable;

    Camera sceneCamera;

    void Awake()
    {
        sceneCamera = Camera.main;
    }

    void Start()
    {
        if (!isLocalPlayer)
        {
            for (int i = 0; i < componentsToDisable.Length; i++)
            {
                componentsToDisable[i].enabled = false;
            }

            gameObject.layer = LayerMask.NameToLayer("EnemyPlayer");
        }

        if (sceneCamera && isLocalPlayer)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;

            sceneCamera.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Undoes Start for the local player by restoring the cursor and turning the scene camera back
    /// on.
    /// </summary>
    void OnDisable()
    {
        if (sceneCamera && isLocalPlayer)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            sceneCamera.gameObject.SetActive(true);
        }
    }

    #region UNet Serialization Methods

    private void UNetVersion()
    {
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return false;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
    #endregion
}
