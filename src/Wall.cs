/*
 * Pooled obstacle that takes a random tree sprite when created and is deactivated once its HP runs
 * out; Create uses Manager as already set.
 */
using System;
using UnityEngine;

public class Wall : Token
{
    public static TokenMgr<Wall> Manager = null;

    public static Wall Create(float posX, float posY)
    {
        var v = Wall.Manager.Launch(posX, posY, 0, 0);
        String[] spritename = { "forest_10", "plaintree_3", "plaintree_5" };
        // Int Random.Range excludes 3, so any of the three names can be picked.
        v.SpriteImage = Bitmap.GetSprite(spritename[UnityEngine.Random.Range(0,3)]);
         
        return v;
    }
    public Sprite dmgSprite;  // 壊れた時に読み込んだ画像
    public int HP = 3;       
    public void DamageWall(int dam) {
        // Every hit swaps in dmgSprite; with HP 3 and damage 1, the third hit disables the wall.
        SetSprite(dmgSprite);
        HP -= dam;
        if (HP <= 0) {
            gameObject.SetActive(false);
        }
    }
}
