namespace MenuSystem
{
    /// <summary>
    /// What a menu asks of the manager that stacks it.
    /// </summary>
    public interface IMenuManager
    {
        Menu rootMenu { get; }
        Menu activeMenu { get; }

        void Pop();
        Menu PresentMenu(MenuType type);
    }
}
