/*
 * Holds the translation table and answers text, font and font-material lookups for the language
 * currently selected in GeneralGameManager. Init must run before GetLocalizedText, because it
 * builds the key dictionary from the items array that every text lookup goes through. Each item
 * then picks its string for the active language. Fonts and materials come from the lists held by
 * ResourceManager, with English, Japanese and any unlisted language sharing the default set.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizeData : ScriptableObject
{
    public LocalizeItem[] items;
    public Dictionary<string, LocalizeItem> itemDic;
    public bool isInitialized = false;
    public void Init()
    {
        // Calling Init again replaces the earlier dictionary; Dictionary.Add throws on a repeated
        // key, so every item key in the array must be unique.
        itemDic = new Dictionary<string, LocalizeItem>();
        foreach (var item in items)
        {
            itemDic.Add(item.key, item);
        }
    }
    
    public string GetLocalizedText(string key)
    {
        // A missing key is logged and the key itself is returned as the displayed text, so the
        // caller still gets a string rather than an exception.
        if (!itemDic.ContainsKey(key))
        {
            Debug.LogError($"Key not found: {key}");
            return key;
        }

        return itemDic[key].LocalizedText;
    }

    public TMPro.TMP_FontAsset GetLocalizedFont()
    {
        switch (GeneralGameManager.Instance.lang)
        {
            case GeneralGameManager.LanguageType.English:
                return ResourceManager.Instance.defaultFont;
            case GeneralGameManager.LanguageType.Japanese:
                return ResourceManager.Instance.defaultFont;
            case GeneralGameManager.LanguageType.Zh_cn:
                return ResourceManager.Instance.zhCnFont;
            case GeneralGameManager.LanguageType.Zh_tw:
                return ResourceManager.Instance.zhTwFont;
            case GeneralGameManager.LanguageType.Korean:
                return ResourceManager.Instance.krFont;
            default:
                return ResourceManager.Instance.defaultFont;
        }
    }

    /// <summary>
    /// index selects the same slot in whichever language's material list is active, so each of
    /// those lists must hold at least index+1 entries.
    /// </summary>
    public Material GetFontMaterial(int index)
    {
        switch (GeneralGameManager.Instance.lang)
        {
            case GeneralGameManager.LanguageType.English:
                return ResourceManager.Instance.defaultFontMaterials[index];
            case GeneralGameManager.LanguageType.Japanese:
                return ResourceManager.Instance.defaultFontMaterials[index];
            case GeneralGameManager.LanguageType.Zh_cn:
                return ResourceManager.Instance.zhCnFontMaterials[index];
            case GeneralGameManager.LanguageType.Zh_tw:
                return ResourceManager.Instance.zhTwFontMaterials[index];
            case GeneralGameManager.LanguageType.Korean:
                return ResourceManager.Instance.krFontMaterials[index];
            default:
                return ResourceManager.Instance.defaultFontMaterials[index];
        }
    }

    /// <summary>
    /// Searches the default, zhCn, zhTw and kr material lists in that order and returns the
    /// material's position in the first list that contains it; a material in none of them maps to
    /// 0. Together with GetFontMaterial, this lets a text keep the same slot when it moves to
    /// another language's list.
    /// </summary>
    public int GetFontMaterialIndex(Material mat)
    {
        if (ResourceManager.Instance.defaultFontMaterials.Contains(mat))
        {
            return ResourceManager.Instance.defaultFontMaterials.IndexOf(mat);
        }
        else if (ResourceManager.Instance.zhCnFontMaterials.Contains(mat))
        {
            return ResourceManager.Instance.zhCnFontMaterials.IndexOf(mat);
        }
        else if (ResourceManager.Instance.zhTwFontMaterials.Contains(mat))
        {
            return ResourceManager.Instance.zhTwFontMaterials.IndexOf(mat);
        }
        else if (ResourceManager.Instance.krFontMaterials.Contains(mat))
        {
            return ResourceManager.Instance.krFontMaterials.IndexOf(mat);
        }
        else
        {
            return 0;
        }
    }

    [System.Serializable]
    public class LocalizeItem
    {
        public string key;
        public string en;
        public string ja;
        public string zh_cn;
        public string zh_tw;
        public string kr;

        /// <summary>
        /// Languages outside the listed cases fall back to the English string; an empty field for
        /// the active language is returned as it is, with no fallback.
        /// </summary>
        public string LocalizedText
        {
            get
            {
                switch (GeneralGameManager.Instance.lang)
                {
                    case GeneralGameManager.LanguageType.English:
                        return en;
                    case GeneralGameManager.LanguageType.Japanese:
                        return ja;
                    case GeneralGameManager.LanguageType.Zh_cn:
                        return zh_cn;
                    case GeneralGameManager.LanguageType.Zh_tw:
                        return zh_tw;
                    case GeneralGameManager.LanguageType.Korean:
                        return kr;
                    default:
                        return en;
                }
            }
        }
    }
}
