/*
 * Small extension helpers used across the monster book screens. They clamp bad enum and integer
 * values, convert between bool, int and string, and copy an IList into a typed List. Two of them
 * destroy every Unity object in a list and then empty it. Two wrap MessageManager lookups so that
 * a missing manager gives an empty string instead of a failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MonsterBookExtension
{
    public static class Methods
    {
        /// <summary>
        /// 不正サイズを変更する
        /// </summary>
        public static Monster.SizeType Fix(this Monster.SizeType sizeType)
        {
            if (sizeType < Monster.SizeType.Small || sizeType > Monster.SizeType.Large) {
                sizeType = Monster.SizeType.Small;
            }
            return sizeType;
        }

        /// <summary>
        /// IListからListにキャストする
        /// </summary>
        public static List<T> Cast<T>(this IList src)
        {
            int length = src.Size();
            List<T> dst = new List<T>(length);
            for (int i = 0;i < length;i++) {
                dst.Add((T)src[i]);
            }
            return dst;
        }

        /// <summary>
        /// 1以上の整数を返す
        /// </summary>
        public static int Natural(this int src)
        {
            return Mathf.Max(1, src);
        }

        /// <summary>
        /// boolからintに変換する
        /// </summary>
        public static int ToInt(this bool src)
        {
            return src ? 1 : 0;
        }

        /// <summary>
        /// intからboolに変換する
        /// </summary>
        public static bool ToBool(this int src)
        {
            return src != 0;
        }

        /// <summary>
        /// 文字列→整数値
        /// </summary>
        public static int Atoi(this string src, int defaultValue = 0)
        {
            int result = 0;
            if (!Int32.TryParse(src, out result)) {
                result = defaultValue;
            }
            return result;
        }

        /// <summary>
        /// リストのオブジェクトをすべて破棄する
        /// </summary>
        public static void DestroyAndClear<T>(this List<T> list) where T : UnityEngine.Object
        {
            if (list.Empty()) {
                return;
            }
            for (int i = 0, size = list.Size();i < size;i++) {
                // A MonoBehaviour is destroyed together with its whole GameObject, so icon prefabs
                // leave no empty objects behind. Anything else, or a component whose object is
                // already gone (Unity's bool operator), is destroyed directly.
                MonoBehaviour element = list[i] as MonoBehaviour;
                GameObject gameObject = element != null ? element.gameObject : null;
                if (element && gameObject) {
                    UnityEngine.Object.Destroy(gameObject);
                }
                else {
                    UnityEngine.Object.Destroy(list[i]);
                }
            }
            // Destroy only takes effect at the end of the frame, but the list is cleared now so
            // callers never see the dying references.
            list.Clear();
        }

        /// <summary>
        /// リストのオブジェクトをすべて即座に破棄する
        /// </summary>
        public static void DestroyImmediateAndClear<T>(this List<T> list) where T : UnityEngine.Object
        {
            if (list.Empty()) {
                return;
            }
            for (int i = 0, size = list.Size();i < size;i++) {
                MonoBehaviour element = list[i] as MonoBehaviour;
                GameObject gameObject = element != null ? element.gameObject : null;
                if (element && gameObject) {
                    UnityEngine.Object.DestroyImmediate(gameObject);
                }
                else {
                    UnityEngine.Object.DestroyImmediate(list[i]);
                }
            }
            list.Clear();
        }

        //****************************************************************//
        //  MessageManagerのラッパー関数
        //****************************************************************//

        /// <summary>
        /// メッセージIDに対応するメッセージ文字列をMessageManagerから読み込む。
        /// IDに対応するメッセージがない場合は空文字列を返す。
        /// MessageManagerがなくても空文字列を返す。
        /// </summary>
        public static string GetMessage(this Message.Common_msg message)
        {
            return Singleton<MessageManager>.IsValid() ? Singleton<MessageManager>.I.GetMessage(message) : string.Empty;
        }

        /// <summary>
        /// メッセージIDに対応するメッセージ文字列をMessageManagerから読み込み、
        /// args       で指定した特殊文字部分を置き換えた文字列を返す。
        /// IDに対応するメッセージがない場合は空文字列を返す。
        /// MessageManagerがなくても空文字列を返す。
        /// </summary>
        public static string GetMessage(this Message.Common_msg message, params object[] args)
        {
            return string.Format(message.GetMessage(), args);
        }

        /// <summary>
        /// enumにキャストした値が範囲内かを確認する
        /// </summary>
        public static bool IsDefined(this Enum _enum)
        {
            return _enum is Enum ? Enum.IsDefined(_enum.GetType(), _enum) : false;
        }
    }
}
