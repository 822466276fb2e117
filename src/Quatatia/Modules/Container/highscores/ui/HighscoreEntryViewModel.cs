/*
 * Draws one highscore row. Assigning Data fills the rank, name, evolution level and points texts.
 * It then highlights the signed-in user's row or changes the background alpha of even ranks, and
 * appends the rank change as coloured, resized rich text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Quatatia.Modules.Container.ui;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using Quatatia.Modules.Container.highscores;

namespace Quatatia.Modules.Container.highscores.ui
{
    public class HighscoreEntryViewModel : ViewModelBehavior
    {
        #region Fields

        public Text TxtRank;
        public Text TxtName;
        public Text TxtEvoLevel;
        public Text TxtPoints;

        public Image ImgBackground;
        public Color ColorPlayerHighlight;
        /// <summary>
        /// Added to the background alpha of rows with an even rank, unless the row belongs to the
        /// signed-in user.
        /// </summary>
        public float AlphaChange;

        public Color ColorDiffPositive;
        public Color ColorDiffNegative;
        public Color ColorDiffNeutral;

        private VOHighscoreEntry _data;

        #endregion

        public VOHighscoreEntry Data
        {
            get { return _data; }
            set
            {
                _data = value;
                // Setting Data redraws the row at once, so the value must not be null.
                Refresh();
            }
        }

        public void Refresh()
        {
            TxtRank.text = Data.Rank.ToString();
            TxtName.text = Data.Name;
            TxtEvoLevel.text = Data.EvoLevel.ToString();
            TxtPoints.text = Data.Points.ToString();

            // A Points value of -1 marks an inactive player, and the number is replaced by a
            // localized label.
            if (Data.Points == -1)
            {
                TxtPoints.text = Loca.Get("highscores_points_inactive");
            }

            // The user's own row is found by comparing the account username with the entry name.
            // That row gets the highlight colour, and inactive points show as "--" instead of the
            // label.
            if (_serviceLocator.GetService<IUserManager>().User.Username == Data.Name)
            {
                ImgBackground.enabled = true;
                ImgBackground.color = ColorPlayerHighlight;

                if (Data.Name.StartsWith("[login]"))
                {
                    TxtName.text = Loca.Get("highscores_user_name_not set");
                }
                if (Data.Points == -1)
                {
                    TxtPoints.text = "--";
                }
            }
            else if (Data.Rank%2==0)
            {
                Color c = ImgBackground.color;
                c.a += AlphaChange;
                ImgBackground.color = c;
            }

            // The rank change is appended to the rank text at size 42. RankDiff 3 gives " (+3)" in
            // the positive colour. -2 gives " (-2)", because the minus sign comes from the number
            // itself. 0 gives " (+0)" in the neutral colour.
            if (Data.RankDiff > 0)
            {
                TxtRank.text += GetSizedString(GetColoredString(" (+"+Data.RankDiff+")", ColorDiffPositive),42);
            }
            else if (Data.RankDiff < 0)
            {
                TxtRank.text += GetSizedString(GetColoredString(" (" + Data.RankDiff + ")", ColorDiffNegative), 42);
            }
            else
            {
                TxtRank.text += GetSizedString(GetColoredString(" (+" + Data.RankDiff + ")", ColorDiffNeutral), 42);
            }
        }

        private string GetColoredString(string text, Color color)
        {
            // Unity rich-text colour tag. ToHtmlStringRGBA produces eight hex digits, alpha
            // included.
            return "<color=#" + ColorUtility.ToHtmlStringRGBA(color) + ">" + text + "</color>";
        }
        private string GetSizedString(string text, int fontSize)
        {
            return "<size=" + fontSize + ">" + text + "</size>";
        }
    }
}
