using TMPro;
using UnityEngine;

namespace Dig
{
    /// <summary>
    /// A news button of the news screen: shows its item's text, and is hidden while it has no item.
    /// Its presses are handled by MenuScreen.
    /// </summary>
    public class NewsButton : MonoBehaviour
    {
        public TextMeshPro Label;

        private global::Common.NewsItem newsItem;

        public void SetNewsItem(global::Common.NewsItem item)
        {
            newsItem = item;
            if (item != null)
                Label.text = item.Text;
            gameObject.SetActive(item != null);
        }

        public global::Common.NewsItem GetNewsItem()
        {
            return newsItem;
        }
    }
}
