/*
 * Shows HP as a slider and a number that ease toward the latest value. SetHpBar stores the target,
 * and Update moves the shown number toward it a fixed fraction each frame, unless an immediate
 * update copies it at once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Survivor {
	public class UIHpBarView : MonoBehaviour {
		[SerializeField] private Slider hpBar;
		[SerializeField] private TextMeshProUGUI hpNum;
		[SerializeField] private TextMeshProUGUI hpNumMax;

		public int hpNumber;
		public float currentNumber;

		private void Awake() {
			SetHpBarMax(0);
			SetHpBar(0, true);
		}

		/// <summary>
		/// Easing is per frame, not per second. Going from 100 toward 50, the first frame gives
		/// 92.5, shown as 92 because Convert.ToInt32 rounds half to even. Updates stop once the
		/// rounded value equals the target, so currentNumber may stay slightly fractional.
		/// </summary>
		private void Update() {
			if (hpNumber != System.Convert.ToInt32(currentNumber)) {
				// 小数点以下を0にして表示する
				currentNumber = Mathf.Lerp(currentNumber, hpNumber, 0.15f);
				if (Mathf.Approximately(currentNumber, hpNumber)) currentNumber = hpNumber;

				int hpInt = System.Convert.ToInt32(currentNumber);
				hpBar.value = hpInt;
				hpNum.text = hpInt.ToString();
			}
		}

		public void SetHpBarMax(int hpMax) {
			hpBar.minValue = 0;
			hpBar.maxValue = hpMax;
			hpNumMax.text = hpMax.ToString();
		}

		/// <summary>
		/// 現在のHP更新.
		/// </summary>
		/// <param name="hp"></param>
		/// <param name="isImmediate">ゲージを加算することなく、一瞬で更新する場合 (初期化時などはtrueを使用)</param>
		public void SetHpBar(int hp, bool isImmediate) {
			hpNumber = hp;
			if (isImmediate) {
				currentNumber = hpNumber;
				int hpInt = System.Convert.ToInt32(currentNumber);
				hpBar.value = hpInt;
				hpNum.text = hpInt.ToString();
			}
		}

		public Vector3 GetTextEffectPos() {
			// HPの数値位置
			Vector3 pos = hpNum.transform.position;
			pos.x += 0.25f;
			pos.y -= 0.75f;
			return pos;
		}

		public Vector3 GetLineToPos() {
			// HPレーザー（回復）の線の位置
			Vector3 pos = this.transform.position;
			pos.x += 1f;
			return pos;
		}
	}
}
