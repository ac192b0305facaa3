/*
 * Drives a choice prompt on a UI canvas: a column of option buttons and a yes/no confirm window,
 * both built once in Awake and reused. Callers go through the static Exec or Confirm, which
 * forward to the singleton instance, fill in labels from an args array and set the component
 * enabled. A click writes the chosen number to SRF.SELECT and plays a sound. A coroutine then
 * hides the UI and sets enabled back to false, so enabled stays true from the request until the
 * choice has been handled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Ask
public class Ask : MonoBehaviour
{
    // ボタンの数
    private const int NUM_BUTTON = 5;

    // adv,sel の最大数に整合性を合わせること
    private GameObject confirmWindow;
    private Text confirmText;
    private Text yesText;
    private Text noText;

    // インスペクタで指定する
    [SerializeField]
    private GameObject askButtonPrefab;

    //---------------------

    private GameObject askButtonFolder;

    /// <summary>
    /// Caches one pooled option button with its RectTransform and the Text of its child named
    /// "Text", so later steps skip repeated lookups.
    /// </summary>
    private class _Button
    {
        public int ID;
        public GameObject Obj;
        public Text bText;
        public RectTransform Rect;

        public _Button(int id, GameObject btn)
        {
            this.ID = id;
            this.Obj = btn;
            this.Rect = btn.GetComponent<RectTransform>();
            this.bText = btn.transform.Find("Text").GetComponent<Text>();
        }
    }

    /// <summary>
    /// Keyed 0 to NUM_BUTTON-1 in creation order; Exec and the click animation index it directly,
    /// so every key in that range must exist.
    /// </summary>
    private Dictionary<int, _Button> ButtonList = new Dictionary<int, _Button>();

    //---------------------

    #region 基本処理系

    // シングルトン
    private Ask() { }
    public static Ask singleton = null;

    // Awake
    private void Awake()
    {
        // Only the first instance to wake becomes the singleton and builds the UI; any later
        // instance skips setup entirely.
        if (singleton == null)
        {
            singleton = this;

            var mainCanvas = this.transform.Find("MainCanvas").gameObject;

            this.confirmWindow = mainCanvas.transform.Find("ConfirmWindow").gameObject;
            this.confirmText = this.confirmWindow.transform.Find("ConfirmText").GetComponent<Text>();
            this.yesText = this.confirmWindow.transform.Find("Yes").Find("Text").GetComponent<Text>();
            this.noText = this.confirmWindow.transform.Find("No").Find("Text").GetComponent<Text>();

            var btnYes = this.confirmWindow.transform.Find("Yes").GetComponent<Button>();
            // Yes stores 1 and No stores 0 in SRF.SELECT through _OnConfirmClick.
            btnYes.onClick.AddListener(() => { this._OnConfirmClick(1); });

            var btnNo = this.confirmWindow.transform.Find("No").GetComponent<Button>();
            btnNo.onClick.AddListener(() => { this._OnConfirmClick(0); });

            this.confirmWindow.SetActive(false);

            //---------
            this.askButtonFolder = new GameObject("AskButtons");
            // Passing false keeps the folder's local transform values instead of preserving its
            // world position when it is parented to the canvas.
            this.askButtonFolder.transform.SetParent(mainCanvas.transform, false);

            if (this.askButtonPrefab == null) 
            {
                Debug.LogError("ボタン用のプレハブがないよ。 指定してあるか確認してケロ");
            }

            for (var i = 0; i < NUM_BUTTON; i++)
            {
                var btn = Instantiate(this.askButtonPrefab, Vector3.zero, Quaternion.identity);

                // 親子付ける
                btn.transform.SetParent (this.askButtonFolder.transform, false);
                // The name is the 1-based choice number that OnClick parses back into SRF.SELECT,
                // so the button at index 0 reports 1.
                btn.name = (i + 1).ToString ();

                var btnCtrl = btn.GetComponent<Button>();
                // The lambda captures this iteration's btn, so each listener reports its own
                // button.
                btnCtrl.onClick.AddListener(() => { this.OnClick(btn); });

                btn.SetActive(false);
                ButtonList.Add(i, new _Button(i, btn));
            }
    
            //---------
            this.enabled = false;

        }
    }

    #endregion

    //================================================================

    #region Ask

    public static void Exec(string[] args) { singleton._Exec(args); }

    // 実行
    private void _Exec(string[] args)
    {
        // ボタン表示
        int _count = 0;
        // args[0] is not read; args[1] onward map to buttons 0 onward, and an empty string leaves
        // that button hidden.
        for (var i = 1; i < NUM_BUTTON; i++)
        {
            if (args[i] != string.Empty)
            {
                this.ButtonList[i - 1].bText.text = args[i];
                this.ButtonList[i - 1].Obj.SetActive(true);
                _count++;
            }
        }

        // 位置ずらし
        float _offsetY = -50 + (50 * _count);

        // The shown buttons are stacked 50 apart from _offsetY downward; with 3 options _offsetY is
        // 100, giving y = 100, 50, 0.
        for (int i = 0, n = 0; i < NUM_BUTTON - 1; i++)
        {
            // n counts only shown buttons, so a hidden slot leaves no gap: with args[2] empty and
            // three options, buttons 0, 2 and 3 get y = 100, 50, 0.
            if (args[i + 1] != string.Empty) { this.ButtonList[i].Rect.localPosition = new Vector2(0, _offsetY - (n++ * 50)); }
        }

        this.enabled = true;
    }

    #endregion

    #region Confirm

    public static void Confirm(string[] args) { singleton._Confirm(args); }
    private void _Confirm(string[] args)
    {
        // args[1] is the message, args[2] the Yes label and args[3] the No label, so the array
        // needs at least four entries.
        this.noText.text = args[3];
        this.yesText.text = args[2];
        this.confirmText.text = args[1];

        this.confirmWindow.SetActive(true);
        this.enabled = true;
    }

    #endregion


    //================================================================
    // クリック関係

    private void OnClick(GameObject btn)
    {
        // snの番号を返す
        SRF.SELECT = int.Parse(btn.name);
        Debug.Log("選択 = " + SRF.SELECT);
        
        Sound.PlaySE("kettei-01", -1);

        StartCoroutine(this._OnClickAnime(btn));
    }

    /// <summary>
    /// Over 0.2 seconds the clicked button stretches to twice its width while its height falls to
    /// zero; then every option button is hidden and the clicked one gets its size back.
    /// </summary>
    private IEnumerator _OnClickAnime(GameObject btn)
    {
        var rt = btn.GetComponent<RectTransform>();

        // 少し大きくなりながら横に消えて、
        float _time = 0.2f;
        float _currentTime = 0;

        float _width = rt.sizeDelta.x;
        float _height = rt.sizeDelta.y;

        float _currentWidth = _width;
        float _currentHeight = _height;

        while (_currentTime < _time)
        {
            _currentTime += Time.deltaTime;
            // At 0.1 seconds the ratio is 0.5, giving 1.5 times the width and half the height;
            // Clamp01 stops the last frame from overshooting 2 times and 0.
            _width = (1 + Mathf.Clamp01(_currentTime / _time)) * (_currentWidth);
            _height = (1 - Mathf.Clamp01(_currentTime / _time)) * (_currentHeight);

            var size = rt.sizeDelta;
            size.x = _width;
            size.y = _height;

            rt.sizeDelta = size;

            yield return new WaitForSeconds(0);
        }

        // ボタンを非表示に
        for (var i = 0; i < NUM_BUTTON; i++)
        {
            this.ButtonList[i].Obj.SetActive(false);
        }

        // Restoring the stored size matters because the same pooled button is shown again by the
        // next Exec.
        rt.sizeDelta = new Vector2(_currentWidth, _currentHeight);


        // Cleared only after the animation, so enabled stays true while the button shrinks.
        this.enabled = false;
    }


    //----------------------------------------------

    private void _OnConfirmClick(int num)
    {
        SRF.SELECT = num;
        Debug.Log("選択 = " + SRF.SELECT);

        this.confirmWindow.SetActive(false);
        
        Sound.PlaySE("kettei-01", -1);

        StartCoroutine(this._OnClickDelay());
    }

    /// <summary>
    /// Keeps enabled true for half a second after the confirm window closes before clearing it.
    /// </summary>
    private IEnumerator _OnClickDelay()
    {
        yield return new WaitForSeconds(0.5f);
        this.enabled = false;
    }

}
