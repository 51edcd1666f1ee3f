using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace BlazorClient.Client.Components;

/// <summary>
/// Shows messages that a page works out itself beside the form's own validation, by field name.
/// </summary>
public class CustomValidation : ComponentBase
{
    private ValidationMessageStore? messageStore;

    [CascadingParameter]
    private EditContext? CurrentEditContext { get; set; }

    protected override void OnInitialized()
    {
        if (CurrentEditContext is null)
        {
            throw new InvalidOperationException($"{nameof(CustomValidation)} requires a cascading parameter of type {nameof(EditContext)}.");
        }

        // The page clears its messages itself (ClearErrors) before it shows new ones.
        messageStore = new(CurrentEditContext);
    }

    public void DisplayErrors(Dictionary<string, List<string>> errors)
    {
        foreach (var error in errors)
        {
            messageStore?.Add(CurrentEditContext!.Field(error.Key), error.Value);
        }
        CurrentEditContext?.NotifyValidationStateChanged();
    }

    public void ClearErrors()
    {
        messageStore?.Clear();
        CurrentEditContext?.NotifyValidationStateChanged();
    }
}
