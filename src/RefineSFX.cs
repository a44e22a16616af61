/*
 * Picks the texture for the refine success effect from the card's quality (1 to 4) and the current
 * language. EN uses its own four textures; TW, CN and every other language share the same four.
 * RefineContents calls ShowSFX once a rank-up reply succeeds.
 */
using UnityEngine;

public class RefineSFX : MonoBehaviour
{
    /// <summary>
    /// Keeps the last card passed to ShowSFX.
    /// </summary>
    public Game.Card data;
    public UITexture texture;

    /// <summary>
    /// A quality outside 1 to 4 matches no branch, so the texture keeps whatever it already had.
    /// </summary>
    public void ShowSFX(Game.Card card)
    {
        data = card;
        // Resources.Load with "as Texture" gives null when the asset is missing, which clears the
        // texture rather than throwing.
        if (CommonData.lang == CommonData.Lang.TW)
        {
            if (data.Info.Quality == 1)
            {
                texture.mainTexture = Resources.Load("UILocal/SFX/_Texture/ui_sword01_green") as Texture;
            }
            else if (data.Info.Quality == 2)
            {
                texture.mainTexture = Resources.Load("UILocal/SFX/_Texture/ui_sword01_blue") as Texture;
            }
            else if (data.Info.Quality == 3)
            {
                texture.mainTexture = Resources.Load("UILocal/SFX/_Texture/ui_sword01_purple") as Texture;
            }
            else if (data.Info.Quality == 4)
            {
                texture.mainTexture = Resources.Load("UILocal/SFX/_Texture/ui_sword01_gold") as Texture;
            }
        }
        else if (CommonData.lang == CommonData.Lang.CN)
        {
            if (data.Info.Quality == 1)
            {
                texture.mainTexture = Resources.Load("UILocal/SFX/_Texture/ui_sword01_green") as Texture;
            }
            else if (data.Info.Quality == 2)
            {
                texture.mainTexture = Resources.Load("UILocal/SFX/_Texture/ui_sword01_blue") as Texture;
            }
            else if (data.Info.Quality == 3)
            {
                texture.mainTexture = Resources.Load("UILocal/SFX/_Texture/ui_sword01_purple") as Texture;
            }
            else if (data.Info.Quality == 4)
            {
                texture.mainTexture = Resources.Load("UILocal/SFX/_Texture/ui_sword01_gold") as Texture;
            }
        }
        else if (CommonData.lang == CommonData.Lang.EN)
        {
            // Only this language maps qualities to a separate set of textures.
            if (data.Info.Quality == 1)
            {
                texture.mainTexture = Resources.Load("UILocal/SFX/_Texture/kf_title_p122") as Texture;
            }
            else if (data.Info.Quality == 2)
            {
                texture.mainTexture = Resources.Load("UILocal/SFX/_Texture/kf_title_p121") as Texture;
            }
            else if (data.Info.Quality == 3)
            {
                texture.mainTexture = Resources.Load("UILocal/SFX/_Texture/kf_title_p120") as Texture;
            }
            else if (data.Info.Quality == 4)
            {
                texture.mainTexture = Resources.Load("UILocal/SFX/_Texture/kf_title_p127") as Texture;
            }
        }
        else
        {
            // Languages not named above fall back to the same textures as TW and CN.
            if (data.Info.Quality == 1)
            {
                texture.mainTexture = Resources.Load("UILocal/SFX/_Texture/ui_sword01_green") as Texture;
            }
            else if (data.Info.Quality == 2)
            {
                texture.mainTexture = Resources.Load("UILocal/SFX/_Texture/ui_sword01_blue") as Texture;
            }
            else if (data.Info.Quality == 3)
            {
                texture.mainTexture = Resources.Load("UILocal/SFX/_Texture/ui_sword01_purple") as Texture;
            }
            else if (data.Info.Quality == 4)
            {
                texture.mainTexture = Resources.Load("UILocal/SFX/_Texture/ui_sword01_gold") as Texture;
            }
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
