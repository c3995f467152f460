using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dig.Common;

namespace Dig
{
    /// <summary>
    /// The news popup. The news comes from two files beside the safe-code list, fetched with the
    /// same ?t=ticks query so no cache answers:
    /// 1.pt holds one item a line (CRLF or LF): ID|Text|URLLink|InGameLink, any field may be empty;
    /// 2.pt holds the IDs to show, comma-separated: the large button first, then buttons 1 and 2.
    /// The texts are kept in Utils.newsItems and Utils.newsOrder. The popup sits on a child object,
    /// so this object stays active and can download while the popup is hidden.
    /// </summary>
    public class NewsScreen : MonoBehaviour
    {
        private const string NewsFolder = "https://www.studio.example/downloads/news/";

        public PopupDialog PopupScript;
        public NewsButton NewsButtonLarge;
        public NewsButton NewsButton1;
        public NewsButton NewsButton2;

        /// <summary>
        /// Raised after each download: true when it succeeded with news not held before. A failed
        /// download keeps the news held and raises false.
        /// </summary>
        public event Action<bool> NewsFinishedLoading;

        public void Show(bool animate)
        {
            PopupScript.Show(animate);
        }

        public void Hide(bool animate)
        {
            PopupScript.Hide(animate);
        }

        public void DownloadAndLoadNews()
        {
            StartCoroutine(DownloadNews());
        }

        /// <summary>Fills the buttons from the news Utils holds; a button with no item is hidden.</summary>
        public void LoadNews()
        {
            Dictionary<string, global::Common.NewsItem> items = new Dictionary<string, global::Common.NewsItem>();
            foreach (string line in Utils.newsItems.Split('\n'))
            {
                string[] fields = line.TrimEnd('\r').Split('|');
                if (fields[0].Trim() == string.Empty)
                    continue;
                global::Common.NewsItem item = new global::Common.NewsItem();
                item.ID = fields[0].Trim();
                item.Text = Field(fields, 1);
                item.URLLink = Field(fields, 2);
                item.InGameLink = Field(fields, 3);
                items[item.ID] = item;
            }

            string[] order = Utils.newsOrder.Split(',');
            NewsButton[] buttons = { NewsButtonLarge, NewsButton1, NewsButton2 };
            for (int i = 0; i < buttons.Length; i++)
            {
                global::Common.NewsItem item = null;
                if (i < order.Length)
                    items.TryGetValue(order[i].Trim(), out item);
                buttons[i].SetNewsItem(item);
            }
        }

        /// <summary>True when the press closed the open popup.</summary>
        public bool HandleBackButton()
        {
            if (PopupScript.IsActive())
            {
                Hide(true);
                return true;
            }
            return false;
        }

        private IEnumerator DownloadNews()
        {
            string query = "?t=" + DateTime.Now.Ticks.ToString();
            WWW wwwItems = new WWW(NewsFolder + "1.pt" + query);
            yield return wwwItems;
            WWW wwwOrder = new WWW(NewsFolder + "2.pt" + query);
            yield return wwwOrder;

            bool popupRequested = false;
            if (wwwItems.error == null && wwwOrder.error == null)
            {
                popupRequested = wwwItems.text != Utils.newsItems || wwwOrder.text != Utils.newsOrder;
                Utils.newsItems = wwwItems.text;
                Utils.newsOrder = wwwOrder.text;
            }
            wwwItems.Dispose();
            wwwOrder.Dispose();

            LoadNews();
            if (NewsFinishedLoading != null)
                NewsFinishedLoading(popupRequested);
        }

        private static string Field(string[] fields, int index)
        {
            return index < fields.Length ? fields[index] : string.Empty;
        }
    }
}
