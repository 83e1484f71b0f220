using System;
using System.Drawing;
using System.Windows.Forms;

namespace B1WebBridge
{
    /// <summary>
    /// The window of the embedded browser: a docked browser and a "loading" panel over it. The page's
    /// script reaches the host through the script object of the WebBrowser it belongs to.
    /// </summary>
    public class WebBrowserForm : Form
    {
        protected internal System.Windows.Forms.WebBrowser webBrowser1;
        private readonly Label loading;
        private WebBrowser m_obj;

        public WebBrowserForm()
        {
            webBrowser1 = new System.Windows.Forms.WebBrowser { Dock = DockStyle.Fill, Name = "webBrowser1" };
            loading = new Label
            {
                Text = "Loading...",
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.White,
                Visible = false
            };
            Controls.Add(loading);
            Controls.Add(webBrowser1);
            ClientSize = new Size(800, 600);
            webBrowser1.DocumentTitleChanged += delegate { UpdateTitle(); };
        }

        /// <summary>
        /// The WebBrowser this window shows; its script object is what the page's window.external is.
        /// </summary>
        public WebBrowser obj
        {
            get { return m_obj; }
            set
            {
                m_obj = value;
                webBrowser1.ObjectForScripting = value == null ? null : value.scriptObject;
            }
        }

        public bool DisplayTitleOption { get; set; }
        public string Pretitle { get; set; }

        public void ShowLoading()
        {
            loading.Visible = true;
            loading.BringToFront();
        }

        public void HideLoading()
        {
            loading.Visible = false;
        }

        private void UpdateTitle()
        {
            if (DisplayTitleOption)
                Text = Pretitle + webBrowser1.DocumentTitle;
        }
    }
}
