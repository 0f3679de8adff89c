/*
 * Builds a map action from its type name through the container, so its injected fields are filled.
 * It then highlights the action's menu button when there is one and activates the action before
 * returning it.
 */
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true)]
public class UIActionFactory {
  [Inject] DiContainer diContainer;
  [InjectOptional] WelmeraButtonLockerHighlighter highlighter;

  public AbstractDo FromTypeString(string type) {
    var parsed = System.Type.GetType(type);
    var instance = (AbstractDo)diContainer.Instantiate(parsed);
    if (instance.ButtonID() != null && highlighter != null) highlighter.SetButtonHighlighted(instance.ButtonID(), true);
    instance.Activate();
    return instance;
  }
}
