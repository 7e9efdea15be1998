/*
 * Holds two inspector-set flags and has no behaviour of its own.
 */
using UnityEngine;

public class ButtonHide : MonoBehaviour
{
    public bool ShowInAttachmentsMenu = false;
    public bool EnableWhenShowAttachments = true;
}
