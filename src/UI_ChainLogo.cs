/*
 * Draws the chain counter as a base logo, one pooled sprite per decimal digit, and a trailing
 * exclamation sprite. SetupNumber splits the number into digits and resizes the digit pool to
 * match. It then names the digits and lays them out left to right, slides the logo in on the first
 * chain and pulses the digits. A number of zero or less destroys the digits and hides the logo.
 * SetColor takes only alpha for the base sprite.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChainLogo : MonoBehaviour
{
    private int number;
    private UISprite spr;

    [SerializeField]
    private Transform numRoot;

    [SerializeField]
    private UISprite numberSprBase;

    [SerializeField]
    private UISprite exclamationSpr;

    private List<UISprite> numberSprites = new List<UISprite>();

    private Shader gradationFontShader;

    void Awake()
    {
        spr = GetComponent<UISprite>();
        // The template stays hidden; only its clones are shown.
        numberSprBase.gameObject.SetActive(false);
    }
    
	public void SetupNumber(int number_)
    {
        number = number_;

        if(number <= 0)
        {
            // If the object is already inactive, the digit sprites are kept in the list.
            if (this.gameObject.activeInHierarchy)
            {
                // 旧のみリストを空にし、スプライトを非表示にする
                numberSprites.ForEach((UISprite sprite) => {
                    Destroy(sprite.gameObject);
                });
                numberSprites.Clear();
                this.gameObject.SetActive(false);
            }
            return;
        }

        int el = number;
        List<int> nums = new List<int>();
        // Digits are collected least significant first; 305 gives [5,0,3].
        for(; el > 0; el /= 10)
        {
            nums.Add(el % 10);
        }

        // Extra sprites are removed from the front; all remaining ones are renamed below, so which
        // one goes does not matter.
        while (numberSprites.Count != nums.Count)
        {
            if (numberSprites.Count < nums.Count)
            {
                GameObject go = GameObject.Instantiate(numberSprBase.gameObject) as GameObject;
                go.SetActive(true);
                numberSprites.Add(go.GetComponent<UISprite>());
            }
            else
            {
                Destroy(numberSprites[0].gameObject);
                numberSprites.RemoveAt(0);
            }
        }

        int i = 0;
        float pos = 0;
        for (i = 0; i < nums.Count; i++)
        {
            // Reverse indexing puts the most significant digit in slot 0.
            numberSprites[i].spriteName = "logo_chain_" + nums[nums.Count - 1 - i];
            numberSprites[i].MakePixelPerfect();
            numberSprites[i].transform.parent = numberSprBase.transform.parent;
            // Each digit sits at the summed pixel-perfect widths of the digits before it.
            numberSprites[i].transform.localPosition = Vector3.right * pos;
            numberSprites[i].transform.localScale = Vector3.one;
            pos += numberSprites[i].width;
        }

        // The exclamation follows the last digit.
        exclamationSpr.transform.localPosition = Vector3.right * pos;

        // 最初の「REN」のアニメ
        if(number == 1)
        {
            // On the first chain the logo starts 500 units left and slides to the center over 0.25
            // s; later numbers do not change its activation here.
            transform.localPosition = new Vector3(-500, 0, 0);
            gameObject.SetActive(true);
            iTween.MoveTo(gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 0.25f));
        }

        // 数字部分のスケールを大きくしてから戻すイージング
        numRoot.localScale = Vector3.one * 1.1f;
        // Digits jump to 110% and ease back to normal size over 0.25 s.
        iTween.ScaleTo(numRoot.gameObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 0.25f));
    }

    public void SetColor(Color mainColor, Color subColor)
    {
        // The base sprite keeps its own RGB and only follows mainColor's alpha; subColor is not
        // used.
        spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, mainColor.a);
        foreach (UISprite numSpr in numberSprites)
        {
            numSpr.color = mainColor;
        }
        exclamationSpr.color = mainColor;
    }
}
