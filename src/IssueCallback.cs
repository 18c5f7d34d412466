/// <summary>
/// Callback receiving a single issue of type _H3HCnBQx296HclJmGPYYaetKYes.
/// </summary>
public delegate void IssueCallback(_H3HCnBQx296HclJmGPYYaetKYes issue);
