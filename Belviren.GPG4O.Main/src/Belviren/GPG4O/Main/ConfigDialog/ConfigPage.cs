/*
 * Base user control for configuration dialog pages. It holds a page's title, description, optional
 * flag and culture, and tracks a ValidationState that decides which state icon and highlight
 * colour the page shows. Subclasses report their state through SetValid or SetValidationState, and
 * each reported change calls the registered validity handlers with a PageChangedArgs built from
 * IsValid(). The image list and the colour array are both indexed by the numeric ValidationState
 * value, so their entries must line up with the enum's values.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using GupGui;

namespace Belviren.GPG4O.Main.ConfigDialog;

[Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(IDesigner))]
public partial class ConfigPage : UserControl, IBindingProperties
{
    private CultureInfo culture;

    private string title;

    private string description;

    private bool isOptional;

    private ValidationState validationState;

    internal bool isValidated;

    private ValidityChangedHandler validityChanged;

    private IContainer components;

    /// <summary>
    /// Filled in the constructor in the order blank, valid, warning, error, and indexed by the
    /// numeric ValidationState.
    /// </summary>
    private ImageList stateImages = new ImageList();

    /// <summary>
    /// Indexed by the numeric ValidationState in GetHighlightColor; index 0 uses the error
    /// highlight colour.
    /// </summary>
    private Color[] highlightColors = new Color[]
    {
        UiConstants.TextBoxHighlightError,
        UiConstants.TextBoxHighlightValid,
        UiConstants.TextBoxHighlightWarning,
        UiConstants.TextBoxHighlightError
    };

    internal ConfigPage()
    {
        InitializeComponent();
        // No handler can be attached yet, so raising the change event here only sets the starting
        // state.
        SetValidationState(ValidationState.None);
        // A 1x1 blank bitmap fills index 0, so a state with value 0 shows no icon.
        stateImages.Images.Add(new Bitmap(1, 1));
        stateImages.Images.Add(new Bitmap(AppResources.ValidImage()));
        stateImages.Images.Add(new Bitmap(AppResources.WarningImage()));
        stateImages.Images.Add(new Bitmap(AppResources.ErrorImage()));
    }

    internal CultureInfo GetCulture()
    {
        return culture;
    }

    internal void SetCulture(CultureInfo value)
    {
        culture = value;
    }

    public string Title
    {
        get
        {
            return title;
        }
        set
        {
            title = value;
        }
    }

    public string Description
    {
        get
        {
            return description;
        }
        set
        {
            description = value;
        }
    }

    public bool IsOptional
    {
        get
        {
            return isOptional;
        }
        set
        {
            isOptional = value;
        }
    }

    internal ValidationState GetValidationState()
    {
        return validationState;
    }

    /// <summary>
    /// Always raises the change event, even when the state does not change.
    /// </summary>
    internal void SetValidationState(ValidationState state)
    {
        validationState = state;
        OnIsValidChange();
    }

    internal bool IsValid()
    {
        // A state ordered after None and before Error counts as valid; None, Error and any later
        // state do not.
        return validationState > ValidationState.None && validationState < ValidationState.Error;
    }

    internal void SetValid(bool valid)
    {
        ValidationState state = valid ? ValidationState.Valid : ValidationState.Error;
        // Unlike SetValidationState, this raises the event only when the state actually changes.
        if (validationState == state)
        {
            return;
        }
        validationState = state;
        OnIsValidChange();
    }

    public Image ErrorImg
    {
        get
        {
            // A Valid state maps to index 0, the blank image, so a valid page shows no icon here.
            // GetErrorImage shows the valid icon instead.
            int index = GetValidationState() != ValidationState.Valid ? (int)GetValidationState() : 0;
            return stateImages.Images[index];
        }
    }

    internal Image GetErrorImage()
    {
        return stateImages.Images[(int)GetValidationState()];
    }

    internal Color GetHighlightColor()
    {
        return highlightColors[(int)GetValidationState()];
    }

    internal void AddValidityChanged(ValidityChangedHandler handler)
    {
        // Lock-free add: combine with the current list and publish with CompareExchange, retrying
        // if another thread changed the field in between, so concurrent adds lose no handler.
        ValidityChangedHandler current = validityChanged;
        ValidityChangedHandler previous;
        do
        {
            previous = current;
            ValidityChangedHandler combined = (ValidityChangedHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref validityChanged, combined, previous);
        }
        while (current != previous);
    }

    internal void RemoveValidityChanged(ValidityChangedHandler handler)
    {
        // Uses the same compare-exchange retry loop as AddValidityChanged, but removes the
        // handler.
        ValidityChangedHandler current = validityChanged;
        ValidityChangedHandler previous;
        do
        {
            previous = current;
            ValidityChangedHandler remaining = (ValidityChangedHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref validityChanged, remaining, previous);
        }
        while (current != previous);
    }

    protected void OnIsValidChange()
    {
        // IsValid() is evaluated at call time, so listeners receive the page's current validity.
        if (validityChanged != null)
        {
            validityChanged(this, new PageChangedArgs(IsValid()));
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ConfigPage));
        SuspendLayout();
        componentResourceManager.ApplyResources(this, StringTable.Get(951942252));
        base.AutoScaleMode = AutoScaleMode.Font;
        base.Name = StringTable.Get(951927351);
        ResumeLayout(false);
    }

    internal delegate void ValidityChangedHandler(object sender, PageChangedArgs e);
}
