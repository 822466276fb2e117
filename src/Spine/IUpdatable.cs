/*
 * IConstraint adds an int Order to the parameterless Update of IUpdatable.
 */
namespace Spine {
  public interface IUpdatable {
    void Update();
  }

  public interface IConstraint : IUpdatable {
    int Order { get; }
  }
}
