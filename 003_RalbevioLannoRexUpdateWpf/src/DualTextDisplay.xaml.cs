/*
 * Shows either HTML in a WebBrowser or plain text in a TextBox, preferring non-empty RichText
 * unless ForcePlainText is set. The browser first loads about:blank. Until that load completes,
 * rich content waits in mPendingRichContent behind a placeholder image; the load-completed handler
 * then sets IsReady and writes the waiting HTML. The display methods move themselves onto the
 * controls' dispatcher thread. Once ready, navigations in the browser are cancelled and http or
 * https links go to the system shell instead.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
namespace Ralbevio.LannoRex.Update.Wpf

{ internal partial class DualTextDisplay : UserControl
{
    public static DependencyProperty PlainTextProperty =
      DependencyProperty.Register("PlainText", typeof(string),
        typeof(DualTextDisplay),
        new FrameworkPropertyMetadata((string)null, new PropertyChangedCallback(OnTextChanged)));
    public static DependencyProperty RichTextProperty =
      DependencyProperty.Register("RichText", typeof(string),
        typeof(DualTextDisplay),
        new FrameworkPropertyMetadata((string)null, new PropertyChangedCallback(OnTextChanged)));
    public static DependencyProperty ForcePlainTextProperty =
      DependencyProperty.Register("ForcePlainText", typeof(bool),
        typeof(DualTextDisplay),
        new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnForcePlainTextChanged)));
    /// <summary>
    /// Callers can only read IsReady; only the load-completed handler sets it.
    /// </summary>
    private static DependencyPropertyKey IsReadyPropertyKey =
      DependencyProperty.RegisterReadOnly("IsReady", typeof(bool),
        typeof(DualTextDisplay), new FrameworkPropertyMetadata(null));
    public static DependencyProperty IsReadyProperty = IsReadyPropertyKey.DependencyProperty;

    public bool IsReady
    {
        get { return (bool)GetValue(IsReadyProperty); }
        private set { SetValue(IsReadyPropertyKey, value); }
    }

    public string RichText
    {
        get { return (string)GetValue(RichTextProperty); }
        set { SetValue(RichTextProperty, value); }
    }

    public string PlainText
    {
        get { return (string)GetValue(PlainTextProperty); }
        set { SetValue(PlainTextProperty, value); }
    }

    public bool ForcePlainText
    {
        get { return (bool)GetValue(ForcePlainTextProperty); }
        set { SetValue(ForcePlainTextProperty, value); }
    }

    /// <summary>
    /// HTML waiting to be written into the browser document; it is cleared once written or when
    /// plain text is shown.
    /// </summary>
    string mPendingRichContent;

    static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        DualTextDisplay ctrl = (DualTextDisplay)d;
        string plainText, richText;
        if (e.Property == PlainTextProperty)
        {
            // A plain-text change is ignored while rich text is on show, so it cannot replace the
            // HTML.
            if (!ctrl.ForcePlainText && !string.IsNullOrEmpty(ctrl.RichText))
                return;

            plainText = (string)e.NewValue;
            if (ctrl.ForcePlainText)
                richText = string.Empty;
            else
                richText = ctrl.RichText;
        }
        else
        {
            plainText = ctrl.PlainText;
            // While plain text is forced, new rich text is stored in the property but not shown.
            if (ctrl.ForcePlainText)
                return;

            richText = (string)e.NewValue;
        }

        // Clearing RichText falls back to the current PlainText.
        if (!string.IsNullOrEmpty(richText))
            ctrl.ShowRichContentRaw(richText);
        else
            ctrl.ShowPlainContent(plainText);
    }

    static void OnForcePlainTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        DualTextDisplay ctrl = (DualTextDisplay)d;
        bool newValue = (bool)e.NewValue;
        // Turning forcing on redraws plain text only if rich text was being shown. Turning it off
        // restores rich text if there is any.
        if (newValue)
        {
            if (!string.IsNullOrEmpty(ctrl.RichText))
                ctrl.ShowPlainContent(ctrl.PlainText);
        }
        else if (!string.IsNullOrEmpty(ctrl.RichText))
            ctrl.ShowRichContentRaw(ctrl.RichText);
    }

    public DualTextDisplay()
    {
        InitializeComponent();
        // Loading about:blank creates the document that showContentInternal writes into, and its
        // completion marks the control ready.
        webBrowser.Navigate(new Uri("about:blank"));
    }

    void ShowRichContentRaw(string rawContent)
    {
        mPendingRichContent = rawContent ?? string.Empty;
        if (IsReady)
            showContentInternal();
        else
        {
            // The browser has not finished loading, so a placeholder stands in until
            // webBrowser_LoadCompleted shows the waiting content.
            unreadyImage.Visibility = Visibility.Visible;
            textBox.Visibility = Visibility.Hidden;
        }
    }

    void ShowPlainContent(string plainContent)
    {
        // A call from another thread is re-run synchronously on the owning dispatcher, since WPF
        // controls accept access only from their own thread.
        if (textBox != null && textBox.Dispatcher != null && textBox.Dispatcher.Thread != Thread.CurrentThread)
        {
            textBox.Dispatcher.Invoke((Action<string>)ShowPlainContent, plainContent);
            return;
        }

        if (webBrowser != null && webBrowser.Dispatcher != null && webBrowser.Dispatcher.Thread != Thread.CurrentThread)
        {
            webBrowser.Dispatcher.Invoke((Action<string>)ShowPlainContent, plainContent);
            return;
        }

        // Dropping waiting HTML keeps a later load completion from replacing this plain text with
        // stale rich content.
        mPendingRichContent = null;

        textBox.Text = plainContent ?? string.Empty;

        unreadyImage.Visibility = Visibility.Collapsed;
        textBox.Visibility = Visibility.Visible;
        webBrowser.Visibility = Visibility.Hidden;
    }

    void showContentInternal()
    {
        if (textBox != null && textBox.Dispatcher != null && textBox.Dispatcher.Thread != Thread.CurrentThread)
        {
            textBox.Dispatcher.Invoke(showContentInternal);
            return;
        }

        if (webBrowser != null && webBrowser.Dispatcher != null && webBrowser.Dispatcher.Thread != Thread.CurrentThread)
        {
            webBrowser.Dispatcher.Invoke(showContentInternal);
            return;
        }

        // If no document is available yet, the content stays waiting, though the browser is still
        // made visible.
        mshtml.IHTMLDocument2 doc = webBrowser.Document as mshtml.IHTMLDocument2;
        if (doc != null)
        {
            // Opening the document starts it afresh, so the write replaces what was shown instead
            // of adding to it.
            doc.open("text/html", null, null, true);
            doc.write(new object[] { mPendingRichContent });
            mPendingRichContent = null;
        }

        unreadyImage.Visibility = Visibility.Collapsed;
        textBox.Visibility = Visibility.Hidden;
        webBrowser.Visibility = Visibility.Visible;
    }

    void webBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
    {
        // Before the control is ready, navigation goes ahead so the initial about:blank load can
        // finish.
        if (IsReady)
        {
            e.Cancel = true;

            // Only absolute http and https links go to the shell; other schemes are simply
            // blocked, and failures to launch are ignored.
            if (e.Uri != null && e.Uri.IsAbsoluteUri &&
                (e.Uri.Scheme == Uri.UriSchemeHttp || e.Uri.Scheme == Uri.UriSchemeHttps))
                try { Process.Start(e.Uri.AbsoluteUri); }
                catch (ArgumentException) { }
                catch (InvalidOperationException) { }
                catch (Win32Exception) { }
        }
    }

    void webBrowser_LoadCompleted(object sender, NavigationEventArgs e)
    {
        // The handler removes itself, so the ready step runs once, for the first completed load.
        webBrowser.LoadCompleted -= webBrowser_LoadCompleted;
        IsReady = true;
        if (!string.IsNullOrEmpty(mPendingRichContent))
            showContentInternal();
    }
}
}
