/// <summary>
///  Le type partagé par un objet et sa cible ; none ne s'apparie jamais
/// </summary>
public enum InteractiveType { none, typeA, typeB }
