# Stand-in for the encoder's command-line script (wmcmd.vbs), run by stubs/cscript.
# Reads -input, -output and -loadprofile; fails when the input or the profile is missing,
# and writes the output from the input as a plain copy.
while [ $# -gt 0 ]; do
  case "$1" in
    -input) input=${2//\\//}; shift ;;
    -output) output=${2//\\//}; shift ;;
    -loadprofile) profile=${2//\\//}; shift ;;
  esac
  shift
done
[ -f "$input" ] || { echo "wmcmd: no input: $input" >&2; exit 1; }
[ -f "$profile" ] || { echo "wmcmd: no profile: $profile" >&2; exit 1; }
cp "$input" "$output"
