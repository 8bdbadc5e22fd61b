/*
 * Holds launch-control options and five numbered launch curves, each a point collection with a
 * speed. Every property setter returns early when the new value equals the stored one and
 * otherwise raises a change notice through PropertyChangedRepeater. LaunchCurve, LaunchSpeed and
 * SetLaunchSpeed map indexes 0 to 4 onto the numbered properties and send any other index to curve
 * 0. The constructor can fill every curve with a four-point diagonal, and after deserialization
 * each curve is repaired so it has at least two points and points at X 0 and X 100.
 */
using System;
using System.Collections.ObjectModel;

namespace PritaRen.Core.Models;

public class LaunchControlSettings : PropertyChangedRepeater
{


    public Trimmer StartOtfButton
    {
        get => _startOtfButton;
        set
        {
            // Returning on an equal value keeps listeners from hearing of a non-change; all
            // setters here follow this pattern.
            if (_startOtfButton == value)
                return;
            _startOtfButton = value;
            NotifyPropertyChanged();
        }
    }
    public Trimmer BoostOtfButton
    {
        get => _boostOtfButton;
        set
        {
            if (_boostOtfButton == value)
                return;
            _boostOtfButton = value;
            NotifyPropertyChanged();
        }
    }
    /// <summary>
    /// No range is enforced; any int is stored as given.
    /// </summary>
    public int BoostPercent
    {
        get => _boostPercent;
        set
        {
            if (_boostPercent == value)
                return;
            _boostPercent = value;
            NotifyPropertyChanged();
        }
    }
    public Trimmer CurveSelectOtfButton
    {
        get => _curveSelectOtfButton;
        set
        {
            if (_curveSelectOtfButton == value)
                return;
            _curveSelectOtfButton = value;
            NotifyPropertyChanged();
        }
    }
    public bool JumpActive
    {
        get => _active;
        set
        {
            if (_active == value)
                return;
            _active = value;
            NotifyPropertyChanged();
        }
    }
    public bool AlertEnabled
    {
        get => _alerts;
        set
        {
            if (_alerts == value)
                return;
            _alerts = value;
            NotifyPropertyChanged();
        }
    }
    public AlertNotificationType AlertNotification
    {
        get => _alertNotificationType;
        set
        {
            if (_alertNotificationType == value)
                return;
            _alertNotificationType = value;
            NotifyPropertyChanged();
        }
    }

    /// <summary>
    /// Not clamped; the index accessors below treat a value outside 0 to 4 as curve 0.
    /// </summary>
    public int SelectedCurve
    {
        get => _selectedCurve;
        set
        {
            if (_selectedCurve == value)
                return;
            _selectedCurve = value;
            NotifyPropertyChanged();
        }
    }

    public ObservableCollection<Point> LaunchCurve0Points
    {
        get => _points0;
        set
        {
            // ObservableCollection does not override Equals, so this is a reference check: a
            // different collection holding the same points still counts as a change.
            if (Equals(_points0, value))
                return;
            _points0 = value;
            NotifyPropertyChanged();
        }
    }
    public int LaunchCurve0Speed
    {
        get => _speed0;
        set
        {
            if (_speed0 == value)
                return;
            _speed0 = value;
            NotifyPropertyChanged();
        }
    }
    public ObservableCollection<Point> LaunchCurve1Points
    {
        get => _points1;
        set
        {
            if (Equals(_points1, value))
                return;
            _points1 = value;
            NotifyPropertyChanged();
        }
    }
    public int LaunchCurve1Speed
    {
        get => _speed1;
        set
        {
            if (_speed1 == value)
                return;
            _speed1 = value;
            NotifyPropertyChanged();
        }
    }
    public ObservableCollection<Point> LaunchCurve2Points
    {
        get => _points2;
        set
        {
            if (Equals(_points2, value))
                return;
            _points2 = value;
            NotifyPropertyChanged();
        }
    }
    public int LaunchCurve2Speed
    {
        get => _speed2;
        set
        {
            if (_speed2 == value)
                return;
            _speed2 = value;
            NotifyPropertyChanged();
        }
    }
    public ObservableCollection<Point> LaunchCurve3Points
    {
        get => _points3;
        set
        {
            if (Equals(_points3, value))
                return;
            _points3 = value;
            NotifyPropertyChanged();
        }
    }
    public int LaunchCurve3Speed
    {
        get => _speed3;
        set
        {
            if (_speed3 == value)
                return;
            _speed3 = value;
            NotifyPropertyChanged();
        }
    }
    public ObservableCollection<Point> LaunchCurve4Points
    {
        get => _points4;
        set
        {
            if (Equals(_points4, value))
                return;
            _points4 = value;
            NotifyPropertyChanged();
        }
    }
    public int LaunchCurve4Speed
    {
        get => _speed4;
        set
        {
            if (_speed4 == value)
                return;
            _speed4 = value;
            NotifyPropertyChanged();
        }
    }

    /// <summary>
    /// Each curve starts as an empty collection rather than null, so the getters return a usable
    /// collection unless a setter assigns null.
    /// </summary>
    private ObservableCollection<Point> _points0 = new ObservableCollection<Point>();
    private int _speed0 = DEFAULT_SPEED;
    private ObservableCollection<Point> _points1 = new ObservableCollection<Point>();
    private int _speed1 = DEFAULT_SPEED;
    private ObservableCollection<Point> _points2 = new ObservableCollection<Point>();
    private int _speed2 = DEFAULT_SPEED;
    private ObservableCollection<Point> _points3 = new ObservableCollection<Point>();
    private int _speed3 = DEFAULT_SPEED;
    private ObservableCollection<Point> _points4 = new ObservableCollection<Point>();
    private int _speed4 = DEFAULT_SPEED;

    public const int DEFAULT_SPEED = 121;

    /// <summary>
    /// Leaves all five curves empty; only deserialization or the other constructor gives them
    /// points.
    /// </summary>
    public LaunchControlSettings() : this(false) { }

    /// <summary>
    /// When true, each existing collection is filled in place through ApplyDefaultCurve.
    /// </summary>
    public LaunchControlSettings(bool applyDefaultCurves)
    {
        if (applyDefaultCurves)
        {
            ApplyDefaultCurve(LaunchCurve0Points);
            ApplyDefaultCurve(LaunchCurve1Points);
            ApplyDefaultCurve(LaunchCurve2Points);
            ApplyDefaultCurve(LaunchCurve3Points);
            ApplyDefaultCurve(LaunchCurve4Points);
        }
    }

    /// <summary>
    /// Runs after a serializer that honors OnDeserialized has filled the object, so curves loaded
    /// short or without endpoints are repaired before use.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized]
    void ValidateOnDeserialized(System.Runtime.Serialization.StreamingContext context = default)
    {
        ValidateCurve(LaunchCurve0Points);
        ValidateCurve(LaunchCurve1Points);
        ValidateCurve(LaunchCurve2Points);
        ValidateCurve(LaunchCurve3Points);
        ValidateCurve(LaunchCurve4Points);
    }

    /// <summary>
    /// Changes the collection in place. A curve with fewer than 2 points becomes the default curve,
    /// which already has both endpoints. Otherwise a missing endpoint is appended at the end, not
    /// inserted in X order: [(50,60),(100,100)] has no X of 0, so it becomes
    /// [(50,60),(100,100),(0,0)].
    /// </summary>
    private void ValidateCurve(ObservableCollection<Point> curve)
    {
        if (curve.Count < 2)
        {
            ApplyDefaultCurve(curve);
        }
        if (!System.Linq.Enumerable.Any(curve, p => p.X == 0))
        {
            curve.Add(new Point(0, 0));
        }
        if (!System.Linq.Enumerable.Any(curve, p => p.X == 100))
        {
            curve.Add(new Point(100, 100));
        }
    }

    /// <summary>
    /// Clearing and refilling keeps the same collection instance, so anything holding it sees the
    /// new points. The result is the straight line Y equals X, sampled at X 0, 25, 75 and 100.
    /// </summary>
    private void ApplyDefaultCurve(ObservableCollection<Point> curve)
    {
        curve.Clear();
        curve.Add(new Point(0, 0));
        curve.Add(new Point(25, 25));
        curve.Add(new Point(75, 75));
        curve.Add(new Point(100, 100));
    }

    private Trimmer _startOtfButton;
    private Trimmer _boostOtfButton;
    private int _boostPercent;
    private Trimmer _curveSelectOtfButton;
    private bool _active;
    private bool _alerts;
    private AlertNotificationType _alertNotificationType;
    private int _selectedCurve;

    /// <summary>
    /// Any index outside 0 to 4 returns curve 0: LaunchCurve(7) and LaunchCurve(-1) both give
    /// LaunchCurve0Points.
    /// </summary>
    public ObservableCollection<Point> LaunchCurve(int index)
    {
        return index switch
        {
            0 => LaunchCurve0Points,
            1 => LaunchCurve1Points,
            2 => LaunchCurve2Points,
            3 => LaunchCurve3Points,
            4 => LaunchCurve4Points,
            _ => LaunchCurve0Points,
        };
    }

    /// <summary>
    /// An out-of-range index writes curve 0: SetLaunchSpeed(5, 80) sets LaunchCurve0Speed to 80.
    /// </summary>
    public void SetLaunchSpeed(int index, int value)
    {
        switch (index)
        {
            case 0: LaunchCurve0Speed = value; break;
            case 1: LaunchCurve1Speed = value; break;
            case 2: LaunchCurve2Speed = value; break;
            case 3: LaunchCurve3Speed = value; break;
            case 4: LaunchCurve4Speed = value; break;
            default: LaunchCurve0Speed = value; break;
        }
    }

    /// <summary>
    /// Uses the same fallback as SetLaunchSpeed, so reading an out-of-range index gives back curve
    /// 0's speed.
    /// </summary>
    public int LaunchSpeed(int index) => index switch
    {
        0 => LaunchCurve0Speed,
        1 => LaunchCurve1Speed,
        2 => LaunchCurve2Speed,
        3 => LaunchCurve3Speed,
        4 => LaunchCurve4Speed,
        _ => LaunchCurve0Speed
    };
}
