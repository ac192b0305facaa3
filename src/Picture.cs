/*
 * Draws up to ten images on a screen-overlay UI canvas scaled from a 640x480 reference, using a
 * fixed pool of Image objects that static calls fill, move, reorder, animate and clear by name.
 * The first static call goes through GetInstance, which builds the canvas, adds this component
 * (whose Awake makes it the singleton and reads the key-to-path list from Resources) and then
 * creates the pool. An inactive slot counts as free; Paint takes the lowest free one and renames
 * its GameObject to the given name, and the other calls find their slot by that GameObject name.
 * Clearing deactivates a slot and gives back its default name. Moves and shakes run as coroutines
 * on this component, one step per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 画像を表示・移動・アニメーションさせたりします。
/// 使用例 : Picture.Paint("Cat_img", "img_animal", 54, 98);
/// </summary>
public class Picture : MonoBehaviour
{
    /// <summary>最大スプライト数</summary>
    private const int MAX_SPRITE_NUM = 10;
    /// <summary>最大文字列数</summary>
    private const int MAX_STRING_NUM = 10;
    /// <summary>キャンバス幅</summary>
    private const int CANVAS_WIDTH = 640;
    /// <summary>キャンバス高さ</summary>
    private const int CANVAS_HEIGHT = 480;

    /// <summary>スプライトリスト</summary>
    private List<_Sprite> SpriteList = new List<_Sprite>();
    /// <summary>スプライト登録データ</summary>
    private Dictionary<string, _Data> ImageData = new Dictionary<string, _Data>();
    
    /// <summary>Singleton</summary>
    private static Picture _singleton = null;
    /// <summary>
    /// Singletonを取得する
    /// </summary>
    public static Picture GetInstance()
    {
        // Built on the first call; later calls return the existing instance, which survives scene
        // loads.
        if (_singleton == null)
        {
            // 画像描画用のキャンバスを生成
            GameObject obj = new GameObject("Picture Canvas");
            obj.AddComponent<RectTransform>();
            Canvas canvas = obj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 1;
            CanvasScaler cs = obj.AddComponent<CanvasScaler>();
            cs.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // With this scaler, positions and sizes passed to Paint are in units of the 640x480
            // reference, scaled to the real screen.
            cs.referenceResolution = new Vector2(CANVAS_WIDTH, CANVAS_HEIGHT);
            cs.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            // AddComponent runs Awake at once on this active object, so _singleton is already set
            // when the loop below adds slots to it.
            obj.AddComponent<Picture>();

            for (int i = 0; i < MAX_SPRITE_NUM; i++)
            {
                GameObject child = new GameObject("Sprite" + i);
                // Slots start inactive, which is how _GetSpriteNum recognises them as free.
                child.SetActive(false);
                RectTransform recttrans = child.AddComponent<RectTransform>();
                recttrans.localPosition = new Vector2(0, 0);
                recttrans.sizeDelta = new Vector2(100, 100);
                // Passing false keeps the local position and size set above instead of recomputing
                // them to hold the world position.
                recttrans.SetParent(obj.transform, false);
                child.AddComponent<CanvasRenderer>();
                Image img = child.AddComponent<Image>();
                // Turned off so the images do not catch pointer events meant for UI beneath them.
                img.raycastTarget = false;
                _singleton.SpriteList.Add(new _Sprite(i, child));
            }
        }
        return _singleton;
    }

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        // The first instance becomes the singleton; a later one destroys its own GameObject.
        if (_singleton == null)
        {
            _singleton = this;
        }
        else if (_singleton != this)
        {
            Destroy(gameObject);
        }
        // Keeps the canvas and its pool alive across scene loads, so the static calls keep working
        // after a scene change.
        DontDestroyOnLoad(gameObject);

        _LoadData();
    }

    /// <summary>
    /// データを読み込む
    /// </summary>
    private void _LoadData()
    {
        // txtを読み込む
        TextAsset file = Resources.Load<TextAsset>("Data/image");
        // A missing file is not an error: the table stays empty, so every later Paint logs that
        // the image is not found.
        if (file == null)
        {
            Debug.Log("image.txtは見つからなかったので読みませんでした。");
            return;
        }
        string[] line = file.text.Split(new char[] { '\r', '\n' },
                                        System.StringSplitOptions.RemoveEmptyEntries);
        //最終行まで繰り返し
        foreach (var text in line)
        {
            // 空である・もしくは先頭が//または#の場合はスキップ
            if (string.IsNullOrEmpty(text) || text.StartsWith("//") || text.StartsWith("#")) { continue; }
            // For example the line "Cat_img , img_animal" gives key "Cat_img" and path
            // "img_animal" once trimmed.
            string[] readArray = text.Split(',');
            string key = readArray[0].Trim();
            // Lines end in \r\n, \n or \r alike. Each line must contain a comma; fields after the
            // second are ignored.
            string path = readArray[1].Trim();
            //すでに同じ名前のデータが登録されている場合はそれを破棄して登録する
            if (ImageData.ContainsKey(key))
            {
                // A later line with the same key wins over an earlier one.
                ImageData.Remove(key);
            }
            // Constructing _Data loads the sprite right away through Bitmap.GetSprite, so every
            // listed image is fetched when the data is read.
            ImageData.Add(key, new _Data(key, path));
        }
        // 読み込んだテキストアセットを解放
        Resources.UnloadAsset(file);
    }

    /// <summary>
    /// 使用可能なスプライト番号を取得する
    /// </summary>
    private int _GetSpriteNum()
    {
        int num = -1;
        // Scans in index order, so the lowest free slot is reused first.
        for (int i = 0; i < MAX_SPRITE_NUM; i++)
        {
            if (!SpriteList[i].Obj.activeInHierarchy)
            {
                num = i;
                break;            
            }
        }
        if (num == -1)
        {
            Debug.LogError("スプライトが足りないよ！ 最大数が少ないんじゃないの？");        
        }
        // Returns -1 when all ten slots are active; callers must check for it before indexing
        // SpriteList.
        return num;
    }

    /// <summary>
    /// 指定したスプライトを描画する（画像を表示する）
    /// </summary>
    /// <param name="name">スプライトの登録名</param>
    /// <param name="path">読み込むスプライトのパス</param>
    /// <param name="px">スプライトX座標</param>
    /// <param name="py">スプライトY座標</param>
    /// <param name="sizeX">スプライト幅</param>
    /// <param name="sizeY">スプライト高さ</param>
    /// <param name="layer">重なり順</param>
    public static void Paint(string name, string path, float px = 0, float py = 0, float sizeX = 0, float sizeY = 0, int layer = -1)
    {
        GetInstance()._Paint(name, path, px, py, sizeX, sizeY, layer);
    }
    private void _Paint(string name, string path, float px = 0, float py = 0, float sizeX = 0, float sizeY = 0, int layer = -1)
    {
        // Only the presence of the key is checked; the image shown comes from the path argument,
        // not from the registered entry.
        if (!ImageData.ContainsKey(name))
        {
            Debug.LogError("指定された画像が見つかりません。設定ファイルのパス、またはLoadDataしたかを確認してください。");
            return;
        }
        int spriteNum = _GetSpriteNum();
        if (spriteNum < 0)
        {
            return;
        }
        // The GameObject name is the lookup key for Change, Clear, the moves and the layer calls;
        // Paint does not check whether the name is already on screen, so one name can occupy two
        // slots.
        SpriteList[spriteNum].Obj.name = name;
        SpriteList[spriteNum].Rect.localPosition = new Vector2(px, py);
        Sprite sprite = Bitmap.GetSprite(path);
        // bounds size times pixelsPerUnit gives the size in texture pixels: a 128-pixel-wide
        // sprite at 100 pixels per unit has bounds 1.28, so 1.28 * 1 * 100 = 128; at 50 pixels per
        // unit, 2.56 * 0.5 * 100 = 128 as well.
        float pixw = sprite.bounds.size.x * (sprite.pixelsPerUnit / 100) *100;
        float pixh = sprite.bounds.size.y * (sprite.pixelsPerUnit / 100) * 100;
        SpriteList[spriteNum].Img.sprite = sprite;
        // Only sizeX is tested: 0 means native size, any other value takes both sizeX and sizeY,
        // so a sizeY left at 0 gives a zero height.
        if (sizeX == 0)
        {
            SpriteList[spriteNum].Rect.sizeDelta = new Vector2(pixw, pixh);
        }
        else
        {
            SpriteList[spriteNum].Rect.sizeDelta = new Vector2(sizeX, sizeY);
        }
        // Later siblings draw on top, so a negative layer puts this image in front; a given index
        // counts all ten slots, inactive ones included.
        if (layer < 0)
        {
            SpriteList[spriteNum].Obj.transform.SetAsLastSibling();
        }
        else
        {
            SpriteList[spriteNum].Obj.transform.SetSiblingIndex(layer);
        }
        // Activated last, which also marks the slot as taken for _GetSpriteNum.
        SpriteList[spriteNum].Obj.SetActive(true);
    }

    /// <summary>
    /// 指定したスプライトを別のスプライトに変更する
    /// </summary>
    /// <param name="name">スプライト登録名</param>
    /// <param name="path">読み込むスプライトのパス</param>
    public static void Change(string name, string path)
    {
        GetInstance()._Change(name, path);
    }
    private void _Change(string name, string path)
    {
        // Only the first slot with the name changes, and its size is kept, so a new image of other
        // proportions is stretched to the old rectangle.
        for (int i = 0; i < MAX_SPRITE_NUM; i++)
        {
            if (SpriteList[i].Obj.name == name)
            {
                SpriteList[i].Img.sprite = Bitmap.GetSprite(path);
                break;
            }
        }
    }

    /// <summary>
    /// スプライトを指定して消去する
    /// </summary>
    /// <param name="name">スプライト登録名</param>
    public static void Clear(string name)
    {
        GetInstance()._Clear(name);
    }
    private void _Clear(string name)
    {
        for (int i = 0; i < MAX_SPRITE_NUM; i++)
        {
            // Only the first active match is cleared; restoring the default name stops later name
            // lookups from finding the slot.
            if (SpriteList[i].Obj.name == name && SpriteList[i].Obj.activeInHierarchy)
            {
                SpriteList[i].Obj.SetActive(false);
                SpriteList[i].Obj.name = "Sprite" + i;
                break;
            }
        }
    }

    /// <summary>
    /// スプライトを全て消去する
    /// </summary>
    public static void ClearAll()
    {
        GetInstance()._ClearAll();
    }
    private void _ClearAll()
    {
        for (int i = 0; i < MAX_SPRITE_NUM; i++)
        {
            // Applies to each active slot, with no early exit.
            if (SpriteList[i].Obj.activeInHierarchy)
            {
                SpriteList[i].Obj.SetActive(false);
                SpriteList[i].Obj.name = "Sprite" + i;
            }
        }
    }

    /// <summary>
    /// 指定したスプライトを一番手前に描画する
    /// </summary>
    /// <param name="name">スプライトの登録名</param>
    public static void MoveLayerLast(string name)
    {
        GetInstance()._MoveLayerLast(name);
    }
    private void _MoveLayerLast(string name)
    {
        // Unlike Change, Clear and the move calls, the layer calls have no break, so every slot
        // carrying the name is reordered.
        for (int i = 0; i < MAX_SPRITE_NUM; i++)
        {
            if (SpriteList[i].Obj.name == name)
            {
                SpriteList[i].Obj.transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// 指定したスプライトを一番奥に描画する
    /// </summary>
    /// <param name="name">スプライトの登録名</param>
    public static void MoveLayerFirst(string name)
    {
        GetInstance()._MoveLayerFirst(name);
    }
    private void _MoveLayerFirst(string name)
    {
        for (int i = 0; i < MAX_SPRITE_NUM; i++)
        {
            if (SpriteList[i].Obj.name == name)
            {
                SpriteList[i].Obj.transform.SetAsFirstSibling();
            }
        }
    }

    /// <summary>
    /// 指定したスプライトを奥から指定した位置に描画する
    /// </summary>
    /// <param name="name">スプライト登録名</param>
    /// <param name="layer">番号</param>
    public static void MoveLayer(string name, int layer)
    {
        GetInstance()._MoveLayer(name, layer);
    }
    private void _MoveLayer(string name, int layer)
    {
        for (int i = 0; i < MAX_SPRITE_NUM; i++)
        {
            if (SpriteList[i].Obj.name == name)
            {
                SpriteList[i].Obj.transform.SetSiblingIndex(layer);
            }
        }
    }

    /// <summary>
    /// スプライトを動かす（瞬間移動）
    /// </summary>
    /// <param name="name">スプライト登録名</param>
    /// <param name="px">目的地X座標</param>
    /// <param name="py">目的地Y座標</param>
    public static void Move1(string name, float px, float py)
    {
        GetInstance()._Move1(name, px, py);
    }
    private void _Move1(string name, float px, float py)
    {
        for (int i = 0; i < MAX_SPRITE_NUM; i++)
        {
            if (SpriteList[i].Obj.name == name)
            {
                // A move animation still running would set its own target over this position.
                if (SpriteList[i].Moving != null) { StopCoroutine(SpriteList[i].Moving); }
                SpriteList[i].Obj.transform.localPosition = new Vector2(px, py);
                break;
            }
        }
    }

    /// <summary>
    /// スプライトを動かす
    /// </summary>
    /// <param name="name">スプライト登録名</param>
    /// <param name="px">目的地X座標</param>
    /// <param name="py">目的地Y座標</param>
    /// <param name="time">移動にかかる時間</param>
    public static void Move(string name, float px, float py, float time = 0.5f)
    {
        GetInstance()._Move(name, px, py, time);
    }
    private void _Move(string name, float px, float py, float time = 0.5f)
    {
        for (int i = 0; i < MAX_SPRITE_NUM; i++)
        {
            if (SpriteList[i].Obj.name == name)
            {
                // The enumerator is stored in Moving before it starts so Move1 can stop it later;
                // with a time of 0 the loop is skipped and the target is set at once.
                StartCoroutine(SpriteList[i].Moving = _MoveAnimation(SpriteList[i], px, py, time));
                break;
            }
        }
    }
    /// <summary>
    /// 移動アニメーション
    /// </summary>
    /// <param name="sprite">移動させるスプライト</param>
    /// <param name="px">目的地X座標</param>
    /// <param name="py">目的地Y座標</param>
    /// <param name="time">移動にかかる時間</param>
    private IEnumerator _MoveAnimation(_Sprite sprite, float px, float py, float time = 0.5f)
    {
        GameObject obj = sprite.Obj;
        // Start and distance are taken once, so the slot travels in a straight line from where it
        // was when Move was called.
        float mx = obj.transform.localPosition.x;
        float my = obj.transform.localPosition.y;
        float dx = px - mx;
        float dy = py - my;
        float currentTime = 0;
        // For example from (0,0) to (100,0) over 0.5 s with 0.2 s frames: x goes 40, 80, then 120
        // as the ratio passes 1, the loop ends, and the line after it snaps x to 100.
        while (currentTime < time)
        {
            currentTime += Time.deltaTime;
            obj.transform.localPosition = new Vector2(mx + (dx*(currentTime/time)), 
                                                      my + (dy * (currentTime / time)));
            yield return null;
        }
        obj.transform.localPosition = new Vector2(px, py);
    }

    /// <summary>
    /// 指定したスプライトをシェイクさせる
    /// </summary>
    /// <param name="name">スプライト登録名</param>
    /// <param name="time">シェイクする時間</param>
    public static void Shake(string name, float time = 1f)
    {
        GetInstance()._Shake(name, time);
    }
    private void _Shake(string name, float time = 1f)
    {
        for (int i = 0; i < MAX_SPRITE_NUM; i++)
        {
            if (SpriteList[i].Obj.name == name)
            {
                StartCoroutine(_ShakeAnimation(SpriteList[i], time));
                break;
            }
        }
    }
    private IEnumerator _ShakeAnimation(_Sprite sprite, float time = 1f)
    {
        // A shake already running keeps the image; a second one would take its jittered position
        // and enlarged size as the ones to restore.
        if (sprite.Shaking) { yield break; }
        sprite.Shaking = true;
        float mx = sprite.Rect.localPosition.x;
        float my = sprite.Rect.localPosition.y;
        float sx = sprite.Rect.sizeDelta.x;
        float sy = sprite.Rect.sizeDelta.y;
        // Enlarges by 10% while shaking, so 200x100 becomes 220x110; the saved size is put back at
        // the end.
        sprite.Rect.sizeDelta = new Vector2(sx * 1.1f, sy * 1.1f);
        float currentTime = time;
        // The test is >= 0, so even a time of 0 runs one jittered frame; each frame picks a fresh
        // offset of up to 30 units on each axis around the saved position, not the previous one.
        while (currentTime >= 0)
        {
            currentTime -= Time.deltaTime;
            sprite.Obj.transform.localPosition = new Vector2(mx + Random.Range(-30f, 30f),
                                                             my + Random.Range(-30f, 30f));
            yield return null;
        }
        // Restores the exact starting position and size, then clears the flag so a later shake can
        // start.
        sprite.Rect.localPosition = new Vector2(mx, my);
        sprite.Rect.sizeDelta = new Vector2(sx, sy);
        sprite.Shaking = false;
    }

    /// <summary>
    /// スプライトデータクラス
    /// </summary>
    private class _Sprite
    {
        /// <summary>
        /// One pool slot: its index, its GameObject with the RectTransform and Image fetched once
        /// in the constructor, a flag set while a shake runs, and the latest move enumerator for
        /// Move1 to stop.
        /// </summary>
        public int ID = 0;
        public GameObject Obj = null;
        public RectTransform Rect = null;
        public Image Img = null;
        public bool Shaking = false;
        public IEnumerator Moving = null;

        public _Sprite(int id, GameObject obj)
        {
            ID = id;
            Obj = obj;
            Rect = obj.GetComponent<RectTransform>();
            Img = obj.GetComponent<Image>();
        }
    }

    /// <summary>
    /// スプライト登録情報クラス
    /// </summary>
    private class _Data
    {
        /// <summary>
        /// One line of the image list: key and path, the sprite loaded from that path, and its
        /// native pixel size by the same formula Paint uses.
        /// </summary>
        public string Key = "";
        public string Path = "";
        public Sprite Spr = null;
        public float Width = 0;
        public float Height = 0;

        public _Data(string key, string path)
        {
            Key = key;
            Path = path;
            Spr = Bitmap.GetSprite(path);
            Width = Spr.bounds.size.x * (Spr.pixelsPerUnit / 100) * 100;
            Height = Spr.bounds.size.y * (Spr.pixelsPerUnit / 100) * 100;
        }
    }
}
