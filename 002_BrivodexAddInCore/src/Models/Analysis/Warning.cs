/*
 * A warning that a UI can bind to, with text, a visibility flag and an optional linked model id.
 * Only the visibility and model-related properties raise change notifications.
 */
using System.ComponentModel;

namespace Brivodex.AddIn.Core.Models.Analysis;

public class Warning : INotifyPropertyChanged
{
    public string Description { get; set; } = "";
    public string Explanation { get; set; } = "";
    
    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            _isVisible = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
        }
    }
    
    public int ModelId
    {
        get => _modelId;
        set
        {
            _modelId = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ModelId)));
            // HasWarningModel is computed from ModelId and has no setter of its own, so its
            // notification must be raised here.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasWarningModel)));
        }
    }
    
    public bool HasWarningModel => ModelId != -1;

    public event PropertyChangedEventHandler? PropertyChanged;

    private bool _isVisible = true;
    /// <summary>
    /// -1 means no linked model, which makes HasWarningModel false until an id is set.
    /// </summary>
    private int _modelId = -1;
}
