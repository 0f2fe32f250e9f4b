/*
 * Places an effect item offsetY above a target object, then has Update copy the target's x
 * position every frame while y and z stay fixed. Disabling the object clears the target, so it
 * stops following until Play is called again.
 */
using UnityEngine;

namespace Survivor {
    public class UIAddCardEffectItem : MonoBehaviour {
        [SerializeField]
        RectTransform imageRectTrans;

        GameObject followObject;

        void Update() {
            if (this.followObject == null) {
                return;
            }
            // Only x is copied, so the item tracks sideways and keeps the height it was given in
            // Play.
            var randomPos = this.transform.position;
            randomPos.x = this.followObject.transform.position.x;
            this.transform.position = randomPos;
        }

        public void Play(GameObject obj, float offsetY) {
            Vector3 worldPos = obj.transform.position;
            worldPos.y += offsetY;
            this.followObject = obj;
            this.transform.position = worldPos;
            this.imageRectTrans.anchoredPosition = Vector2.zero;
            this.gameObject.SetActive(true);
        }

        void OnDisable() {
            this.followObject = null;
        }
    }
}
