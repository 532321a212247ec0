using LORNEREX.Runtime.StateMachine.Data;
using UnityEngine;

namespace LORNEREX.Runtime.BehaviourEditor
{
    /// <summary>
    /// Builds editor node models from user input, from HSM state data, or by copying another node.
    /// </summary>
    public interface IEditorNodesFactory
    {
        /// <summary>
        /// Создает ноду из пользовательского ввода
        /// </summary>
        /// <param name="position">Позиция ноды</param>
        /// <returns>Сформированная и готовая к сохранению модель ноды</returns>
        EditorNode Create(Vector2 position);

        /// <summary>
        /// Создает ноду из данных HSM
        /// </summary>
        /// <param name="data">Данные состояния HSM</param>
        /// <returns>Модель ноды</returns>
        EditorNode CreateFromState(StateData data);

        /// <summary>
        /// Создает ноды из данных HSM c родителем
        /// </summary>
        /// <param name="data">Данные состояния HSM</param>
        /// <param name="parent">Id родительской ноды</param>
        /// <returns>Модель ноды</returns>
        EditorNode CreateFromStateWithParent(StateData data, string parent);
        
        /// <summary>
        /// Создает ноду из пользовательского ввода
        /// </summary>
        /// <param name="source">Нода, которую нужно склонировать</param>
        /// <param name="position">Позиция ноды</param>
        /// <returns>Сформированная и готовая к сохранению модель ноды</returns>
        EditorNode DuplicateNode(EditorNode source, Vector2 position);
    }
}
