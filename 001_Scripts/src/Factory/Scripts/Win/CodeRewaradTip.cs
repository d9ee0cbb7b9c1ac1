/*
 * Floats its UI element upward 5 units every fixed physics step, once Start has cached the
 * RectTransform.
 */
using UnityEngine;

public class CodeRewaradTip : MonoBehaviour{
    RectTransform mTran;
    // Use this for initialization
    void Start(){
        mTran = GetComponent<RectTransform>();
    }
    void FixedUpdate(){
        mTran.localPosition = new Vector3(mTran.localPosition.x, mTran.localPosition.y + 5, mTran.localPosition.z);
    }
}
